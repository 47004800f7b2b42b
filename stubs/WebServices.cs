// Stand-in for the vault SDK client's data types and enums (Autodesk.Connectivity.WebServices), written from
// the callers in RaldeRio.VaultCommon and ValteNo: plain classes whose values come from the stand-in server.
using System;

namespace Autodesk.Connectivity.WebServices
{
    public class User { public long Id { get; set; } public string Name { get; set; } }
    public class Permis { public long Id { get; set; } }
    public class SecurityHeader { public long UserId { get; set; } }
    public class KnowledgeVault { public string Name { get; set; } }

    public class Folder
    {
        public long Id { get; set; }
        public long ParId { get; set; }
        public string Name { get; set; }
        public string FullName { get; set; }
        public bool IsLib { get; set; }
        public CatInfo Cat { get; set; }
    }
    public class CatInfo { public long CatId { get; set; } }

    public class File
    {
        public long Id { get; set; }
        public long MasterId { get; set; }
        public long FolderId { get; set; }
        public string Name { get; set; }
        public int VerNum { get; set; }
        public string VerName { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime ModDate { get; set; }
        public FileRev FileRev { get; set; }
    }
    public class FileRev { public string Label { get; set; } = ""; }
    public enum FileClassification { None }

    public class Item
    {
        public long Id { get; set; }
        public long MasterId { get; set; }
        public string ItemNum { get; set; }
        public long LfCycStateId { get; set; }
        public long ItemTypId { get; set; }
    }
    /// <summary>Named only in a signature of Bomings.GetBomRowData, which reads nothing from it.</summary>
    public class ItemBOM { }
    public class UnitOfMeasure { public long Id { get; set; } public string Abbr { get; set; } public string UnitName { get; set; } }

    public class ChangeOrder
    {
        public long Id { get; set; }
        public string Num { get; set; }
        public long StateId { get; set; }
        public bool Locked { get; set; }
    }
    public class Workflow { public long Id { get; set; } public bool IsDflt { get; set; } public bool IsAct { get; set; } }
    public class WorkflowInfo { public string[] States { get; set; } public string[] Activities { get; set; } }
    public class Routing { public long Id { get; set; } public long WorkflowId { get; set; } public bool IsDflt { get; set; } }

    public class PropDef
    {
        public long Id { get; set; }
        public string DispName { get; set; }
        public bool IsSys { get; set; }
        public EntClassAssoc[] EntClassAssocArray { get; set; }
    }
    public class EntClassAssoc { public string EntClassId { get; set; } }
    public class PropInst { public long EntityId { get; set; } public long PropDefId { get; set; } public object Val { get; set; } }
    public class Cat { public long Id { get; set; } public string Name { get; set; } public string[] EntClassIdArray { get; set; } }
    public class CustEntDef { public long Id { get; set; } }
    public class RevDef { public long Id { get; set; } public string DispName { get; set; } }
    public class RevDefInfo { public RevDef[] RevDefArray { get; set; } }
    public class LfCycDef { public long Id { get; set; } public string DispName { get; set; } }

    public class ACL { public ACE[] ACEArray { get; set; } }
    public class ACE { public long UserGrpId { get; set; } public long[] PermisIds { get; set; } }
    public enum PrpgType { ReplacePermissions }

    public class JobParam { public string Name { get; set; } public string Val { get; set; } }
    public class Job { public string Typ { get; set; } public string Descr { get; set; } public JobParam[] ParamArray { get; set; } public int Priority { get; set; } }
    public enum EntPersistOpt { Latest, History }

    // --- file BOMs ---
    public class BOM
    {
        public BOMComp[] CompArray { get; set; }
        public BOMInst[] InstArray { get; set; }
        public BOMSchm[] SchmArray { get; set; }
        public BOMSchmOccur[] SchmOccArray { get; set; }
        public BOMProp[] PropArray { get; set; }
        public BOMCompAttr[] CompAttrArray { get; set; }
    }
    public class BOMComp
    {
        public long Id { get; set; }
        public string UniqueId { get; set; }
        /// <summary>
        /// XRefId starts at -1 and BaseQty at 1 in this stub, while the SDK's data class sets no
        /// such defaults, so values the server omits there read as 0.
        /// </summary>
        public long XRefId { get; set; } = -1;
        public XRefTypeEnum XRefTyp { get; set; }
        public ComponentTypeEnum CompTyp { get; set; }
        public BOMStructureEnum BOMStruct { get; set; }
        public double BaseQty { get; set; } = 1;
        public string BaseUOM { get; set; }
    }
    public class BOMInst
    {
        public long ParId { get; set; }
        public long CldId { get; set; }
        public int Quant { get; set; }
        /// <summary>-1: no override.</summary>
        public double QuantOverde { get; set; } = -1;
        public BOMStructureOverrideEnum BOMStructOverde { get; set; }
    }
    public class BOMSchm { public long Id { get; set; } public SchemeTypeEnum SchmTyp { get; set; } }
    public class BOMSchmOccur
    {
        public long SchmId { get; set; }
        public long CompId { get; set; }
        public long ParOccurId { get; set; } = -1;
        public int Depth { get; set; } = 1;
        public string DtlId { get; set; }
        public int Order { get; set; }
    }
    public class BOMProp { public long Id { get; set; } public string DispName { get; set; } }
    public class BOMCompAttr { public long CompId { get; set; } public long AttrId { get; set; } public string Val { get; set; } }

    /// <summary>Bomings and FileBOMRetriever name some values differently; such names share a value.</summary>
    public enum BOMStructureEnum
    {
        Undefined, kDefaultBOMStructure, kNormalBOMStructure, kPhantomBOMStructure, kReferenceBOMStructure, kPurchasedBOMStructure, kInseparableBOMStructure,
        BOM_STRUCTURE_PHANTOM = kPhantomBOMStructure, BOM_STRUCTURE_REFERENCE = kReferenceBOMStructure
    }
    public enum BOMStructureOverrideEnum
    {
        None, kNormalBOMStructureOverride, kPhantomeBOMStructureOverride, kReferenceBOMStructureOverride, kPurchasedBOMStructureOverride, kInseparableBOMStructureOverride, BOM_STRUCT_O_INSERT
    }
    public enum XRefTypeEnum { None, kXRefTypeKDesignsInDVaultAndOnlyUsedByThisDesign }
    public enum ComponentTypeEnum { kFileComponent }
    public enum SchemeTypeEnum { kStructuredScheme }

    // --- numbering schemes (files and items) ---
    public enum NumSchmType { Activated, All }
    public class NumSchm
    {
        public long SchmID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// IsAct defaults to true here, so a scheme built without setting it counts for
        /// NumSchmType.Activated; in the SDK's class an unset flag is false.
        /// </summary>
        public bool IsAct { get; set; } = true;
        /// <summary>The fields in the order they make up a number.</summary>
        public NumSchmField[] FieldArray { get; set; }
    }
    public enum FieldType { kAutogenField, kDelimField, kFixTextField, kFreeTextField, kPredefListField, kWrkgruopLabelField }
    public abstract class NumSchmField
    {
        protected NumSchmField(FieldType type) { FieldTyp = type; }
        public FieldType FieldTyp { get; }
    }
    /// <summary>The counter, padded with zeros to Len; the server advances it for every number.</summary>
    public class AutogenField : NumSchmField { public AutogenField() : base(FieldType.kAutogenField) { } public int Len { get; set; } }
    public class DelimField : NumSchmField { public DelimField() : base(FieldType.kDelimField) { } public string DelimVal { get; set; } }
    public class FixedTxtField : NumSchmField { public FixedTxtField() : base(FieldType.kFixTextField) { } public string FixedTxtVal { get; set; } }
    public class FreeTxtField : NumSchmField { public FreeTxtField() : base(FieldType.kFreeTextField) { } public string DfltVal { get; set; } public int MaxLen { get; set; } }
    public class PredefListField : NumSchmField { public PredefListField() : base(FieldType.kPredefListField) { } public CodeWord[] CodeArray { get; set; } }
    public class CodeWord { public string Code { get; set; } }
    public class WkgrpLabelField : NumSchmField { public WkgrpLabelField() : base(FieldType.kWrkgruopLabelField) { } public string Val { get; set; } }
}
