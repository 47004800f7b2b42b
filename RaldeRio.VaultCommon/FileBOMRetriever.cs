/*
 * Builds a flat bill of materials for a Vault file. Each file's BOM is read through the
 * connection's DocumentService and cached by file id. The file's top-level occurrences in the
 * structured scheme are then walked. A phantom child is expanded by recursing into its own file's
 * BOM with its quantity carried down as a multiplier. A reference child is dropped, and every
 * other child becomes one FileBOMRow. Rows for the same component are merged by summing their
 * quantities, and the result is ordered by position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Web.Services.Protocols;

using AWC = Autodesk.Connectivity.WebServices;
using ADSK = Autodesk.DataManagement.Client.Framework.Vault;

using Autodesk.Connectivity.WebServicesTools;

namespace RaldeRio.VaultCommon
{
    public class FileBOMRetriever
    {
        /// <summary>
        /// Web services are reached through this connection's WebServiceManager.
        /// </summary>
        private ADSK.Currency.Connections.Connection vltCon;
        /// <summary>
        /// Holds one BOM per file id for the life of this retriever, so repeated lookups during
        /// recursion and structure checks call the server once per file.
        /// </summary>
        private Dictionary<long, AWC.BOM> FileBOMCache = null;

        public FileBOMRetriever(ADSK.Currency.Connections.Connection vaultConnection)
        {
            VltCon = vaultConnection;
            FileBOMCache = new Dictionary<long, AWC.BOM>();
        }

        //----------------------------------------------------------------------
        public ADSK.Currency.Connections.Connection VltCon { get => vltCon; private set => vltCon = value; }
        public WebServiceManager WebSvcMgr { get { return VltCon.WebServiceManager; } }
        //----------------------------------------------------------------------

        private AWC.BOM GetFileBOMByFileId(long fileId)
        {
            // A null BOM returned by the server is stored too, so a file without a BOM is not
            // requested again.
            if (!FileBOMCache.ContainsKey(fileId)) FileBOMCache.Add(fileId, WebSvcMgr.DocumentService.GetBOMByFileId(fileId));
            return FileBOMCache[fileId];
        }

        /// <summary>
        /// Swaps a component as seen in its parent's BOM for the matching top component of the
        /// child file's own BOM, so the child's own structure and attributes are used. If that BOM
        /// has no component whose UniqueId is contained in the parent's UniqueId, the result is
        /// null.
        /// </summary>
        private AWC.BOMComp GetBOMCompAsTopBOMComp(AWC.BOMComp bomCompInParentsBOM)
        {
            AWC.BOMComp bomComp = bomCompInParentsBOM;

            // Only a design that lives in the vault and is used only by this design carries its
            // own BOM here; any other component is returned unchanged.
            if (bomCompInParentsBOM.XRefTyp == AWC.XRefTypeEnum.kXRefTypeKDesignsInDVaultAndOnlyUsedByThisDesign && bomCompInParentsBOM.XRefId > -1)
            {
                AWC.BOM fileBOM = GetFileBOMByFileId(bomCompInParentsBOM.XRefId);
                if (fileBOM != null) bomComp = fileBOM.CompArray.FirstOrDefault((AWC.BOMComp c) => { return bomCompInParentsBOM.UniqueId.Contains(c.UniqueId); });
            }

            return bomComp;
        }

        /// <summary>
        /// The top-level call starts with a multiplier of 1, so quantities are those of one parent.
        /// </summary>
        public IEnumerable<FileBOMRow> GetFileBOMRows(long fileId)
        {
            return GetFileBOMRows(fileId, 1);
        }

        /// <summary>
        /// cldQtyMultiplicator is the product of the phantom quantities above this file. For
        /// example, a part used 3 times in a phantom that is used 2 times gives Quant 6.
        /// </summary>
        private IEnumerable<FileBOMRow> GetFileBOMRows(long fileId, int cldQtyMultiplicator)
        {
            List<FileBOMRow> fileBOMRows = new List<FileBOMRow>();

            // Records the last stage reached, so a wrapped exception message names where the
            // failure happened.
            string step = "init";
            try
            {
                AWC.BOM bom = GetFileBOMByFileId(fileId);
                // The loop body runs at most once. It acts as a block that any early break can
                // leave, and the unconditional break at its end closes it.
                for (; bom != null; )
                {
                    step = "GetTopBOMComp";
                    AWC.BOMComp topBOMComp = bom.CompArray.FirstOrDefault();
                    // A purchased or reference top component is not broken down, so no rows are
                    // produced for it.
                    if (topBOMComp == null || topBOMComp.BOMStruct == AWC.BOMStructureEnum.kPurchasedBOMStructure || topBOMComp.BOMStruct == AWC.BOMStructureEnum.kReferenceBOMStructure) break;

                    step = "GetBOMSchm";
                    if (bom.SchmArray == null) break;
                    // Only the structured scheme gives the position and order used for the rows.
                    // If it is missing, an exception is thrown rather than the method returning
                    // empty.
                    AWC.BOMSchm bomSchm = bom.SchmArray.FirstOrDefault(s => { return s.SchmTyp == AWC.SchemeTypeEnum.kStructuredScheme; });
                    if (bomSchm == null) throw new Exception("StructuredScheme BOM not available");

                    step = "GetBOMSchmOccurs";
                    if (bom.SchmOccArray == null) break;
                    // Keeps only first-level occurrences (no parent occurrence, depth 1) of the
                    // structured scheme. Deeper levels are reached by recursing into phantoms, not
                    // by reading deeper occurrences.
                    AWC.BOMSchmOccur[] schmOccs = bom.SchmOccArray.Where(o => { return o.ParOccurId == -1 && o.SchmId == bomSchm.Id && o.Depth == 1; }).ToArray();
                    if (schmOccs == null || schmOccs.Length == 0) break;

                    foreach (AWC.BOMSchmOccur schmOcc in schmOccs)
                    {
                        step = "GetCldBOMComp";
                        AWC.BOMComp cldBOMComp_InParentsBOM = bom.CompArray.FirstOrDefault((AWC.BOMComp c) => { return c.Id == schmOcc.CompId; });
                        AWC.BOMComp cldBOMComp = GetBOMCompAsTopBOMComp(cldBOMComp_InParentsBOM);

                        if (cldBOMComp_InParentsBOM == null) throw new Exception("cldBOMComp_InParentsBOM is null");
                        step = "GetBOMStructureEnum";
                        AWC.BOMStructureEnum bomStruct = cldBOMComp_InParentsBOM.BOMStruct;
                        // A structure set explicitly in the parent's BOM wins. A default structure
                        // falls back to the one the child file declares for itself.
                        if (bomStruct == AWC.BOMStructureEnum.kDefaultBOMStructure && cldBOMComp != null) bomStruct = cldBOMComp.BOMStruct;

                        switch (bomStruct)
                        {
                            case AWC.BOMStructureEnum.kPhantomBOMStructure:
                                {
                                    step = "Recurse:SumUp";
                                    // Takes the quantity of the child's first-level instance, the
                                    // one with ParId 0.
                                    int qtyPerBOMComp = bom.InstArray.FirstOrDefault(i => { return i.CldId == cldBOMComp_InParentsBOM.Id && i.ParId == 0; }).Quant;
                                    // Recurses into the phantom's own file so that its children
                                    // appear directly under this level, multiplied by the
                                    // phantom's quantity.
                                    FileBOMRow[] fileBOMRows_Recursed = GetFileBOMRows(cldBOMComp_InParentsBOM.XRefId, qtyPerBOMComp * cldQtyMultiplicator).ToArray();
                                    SumUpToExisting(fileBOMRows, fileBOMRows_Recursed);

                                    break;
                                }
                            // Reference children contribute neither rows nor quantities.
                            case AWC.BOMStructureEnum.kReferenceBOMStructure:
                                {
                                    break;
                                }
                            default:
                                {
                                    step = "CreateFileBOMRowInstance";
                                    // The row keeps the child file id from the parent's component
                                    // but the component resolved from the child's own BOM when
                                    // there is one.
                                    FileBOMRow fileBOMRow = new FileBOMRow(cldBOMComp_InParentsBOM.XRefId, cldBOMComp);
                                    step = "GetBOMPos";
                                    fileBOMRow.DtlId = schmOcc.DtlId;
                                    fileBOMRow.Order = schmOcc.Order;
                                    step = "GetBOMQtys";
                                    double totalQty = 0;
                                    // Both the count and the total quantity are scaled by the
                                    // multiplier inherited from phantom parents.
                                    fileBOMRow.Quant = GetQuantities(bom, fileBOMRow.BOMComp, schmOcc, ref totalQty) * cldQtyMultiplicator;
                                    fileBOMRow.TotalQty = totalQty * cldQtyMultiplicator;
                                    step = "GetBOMCompAttrs";
                                    fileBOMRow.PopulateBOMCompAttrs(schmOcc.CompId, bom);
                                    // Merging instead of adding directly lets a part that appears
                                    // both directly and inside a phantom end up as one row.
                                    SumUpToExisting(fileBOMRows, new FileBOMRow[] { fileBOMRow });
                                    break;
                                }
                        }
                    }

                    break;
                }
            }
            catch (Exception exception) { throw new Exception(string.Format("GetFileBOMRows/{0}:{1}", step, exception.Message), exception); }

            // Sorts by the structured-scheme order of each row. Merged rows keep the order of the
            // first row added.
            IEnumerable<FileBOMRow> sortedRows = fileBOMRows.OrderBy(fbr => fbr.Order);
            return sortedRows;
        }

        /// <summary>
        /// Returns the instance count for the occurrence's component and writes the quantity-based
        /// total into totalQty. Every component sharing that UniqueId and XRefId is counted, and
        /// the count is multiplied up through any phantom parents inside this BOM.
        /// </summary>
        private int GetQuantities(AWC.BOM bom, AWC.BOMComp bomComp, AWC.BOMSchmOccur schmOcc, ref double totalQty)
        {
            int actualFactor = 0;

            string uniqueID = bom.CompArray.First(c => c.Id == schmOcc.CompId).UniqueId;
            long xRefId = bom.CompArray.First(c => c.Id == schmOcc.CompId).XRefId;

            foreach (AWC.BOMComp bc in bom.CompArray.Where(c => c.UniqueId == uniqueID && c.XRefId == xRefId))
            {
                // first level quantity
                foreach (AWC.BOMInst i in bom.InstArray.Where(i => { return i.CldId == bc.Id; }))
                {
                    actualFactor += i.Quant;
                    bool quantOverdeSet = i.QuantOverde > -1;

                    // Without a resolved component a base quantity of 1 is used, so the total
                    // equals the count.
                    double totalBaseQty = bomComp == null ? 1 : bomComp.BaseQty;
                    totalQty = quantOverdeSet ? i.QuantOverde : actualFactor * totalBaseQty;

                    AWC.BOMStructureEnum i_bomStruct = GetCompBOMStruct(bom, i);
                    // references result in zero quantity
                    if (i_bomStruct == AWC.BOMStructureEnum.kReferenceBOMStructure)
                    {
                        // A reference instance clears both results and stops scanning this
                        // component's instances.
                        actualFactor = 0;
                        totalQty = 0;
                        break;
                    }

                    // ParId 0 marks a first-level instance, so there is no parent chain to
                    // multiply through; the part's further instances are still counted.
                    if (i.ParId == 0) continue;

                    // recursive quantity
                    AWC.BOMInst iterBOMInst = i;
                    // Starts the walk up the parent chain from this instance's parent component.
                    AWC.BOMComp iterBOMComp_InParentsBOM_grandchild = bom.CompArray.FirstOrDefault((AWC.BOMComp c) => { return c.Id == iterBOMInst.ParId; });
                    // Only this instance's share is multiplied below; what the earlier instances
                    // counted is set aside and added back afterwards.
                    int earlierFactor = actualFactor - i.Quant;
                    // Example: instance quantities 2 (first level) then 3 under a phantom used 4
                    // times. The count becomes 5, earlierFactor is 2, 3 is multiplied by 4 to give
                    // 12, and adding 2 back gives 14. With a base quantity of 1 the total follows
                    // the same path.
                    double earlierTotal = quantOverdeSet ? 0 : earlierFactor * totalBaseQty;
                    actualFactor -= earlierFactor;
                    totalQty -= earlierTotal;

                    // Climbs only while the parent is a phantom. The first non-phantom parent ends
                    // the multiplication.
                    while (GetCompBOMStruct(iterBOMComp_InParentsBOM_grandchild) == AWC.BOMStructureEnum.kPhantomBOMStructure)
                    {
                        // Moves to the instance that places the current parent component inside
                        // its own parent.
                        iterBOMInst = bom.InstArray.FirstOrDefault(i2 => { return i2.CldId == iterBOMInst.ParId; });
                        iterBOMComp_InParentsBOM_grandchild = bom.CompArray.FirstOrDefault((AWC.BOMComp c) => { return c.Id == iterBOMInst.ParId; });

                        actualFactor *= iterBOMInst.Quant;
                        // The first override met on the way up replaces the running total. After
                        // that, higher quantities still multiply it.
                        if (!quantOverdeSet && iterBOMInst.QuantOverde > -1)
                        {
                            totalQty = iterBOMInst.QuantOverde;
                            quantOverdeSet = true;
                        }
                        else
                        {
                            totalQty = totalQty * iterBOMInst.Quant;
                        }
                    }
                    actualFactor += earlierFactor;
                    totalQty += earlierTotal;
                }
            }

            return actualFactor;
        }

        /// <summary>
        /// Returns an explicit structure as is. For a default structure on a non-top design owned
        /// by this design, it returns the top component structure of that design's own BOM.
        /// </summary>
        private AWC.BOMStructureEnum GetCompBOMStruct(AWC.BOMComp bomComp)
        {
            AWC.BOMStructureEnum bomStruct = bomComp.BOMStruct;
            if (bomStruct != AWC.BOMStructureEnum.kDefaultBOMStructure) return bomStruct;
            
            if (bomComp.Id != 0 && bomComp.XRefTyp == AWC.XRefTypeEnum.kXRefTypeKDesignsInDVaultAndOnlyUsedByThisDesign)
            {
                AWC.BOM childFileBOM = GetFileBOMByFileId(bomComp.XRefId);
                if (childFileBOM != null && childFileBOM.CompArray != null) bomStruct = childFileBOM.CompArray.FirstOrDefault().BOMStruct;
            }

            return bomStruct;
        }

        /// <summary>
        /// An override on the instance takes precedence over the component's own structure. Without
        /// one, the structure comes from the child component.
        /// </summary>
        private AWC.BOMStructureEnum GetCompBOMStruct(AWC.BOM bom, AWC.BOMInst bomInst)
        {
            switch (bomInst.BOMStructOverde)
            {
                case AWC.BOMStructureOverrideEnum.kPhantomeBOMStructureOverride:
                    return AWC.BOMStructureEnum.kPhantomBOMStructure;
                case AWC.BOMStructureOverrideEnum.kNormalBOMStructureOverride:
                    return AWC.BOMStructureEnum.kNormalBOMStructure;
                case AWC.BOMStructureOverrideEnum.kReferenceBOMStructureOverride:
                    return AWC.BOMStructureEnum.kReferenceBOMStructure;
                case AWC.BOMStructureOverrideEnum.kInseparableBOMStructureOverride:
                    return AWC.BOMStructureEnum.kInseparableBOMStructure;
                case AWC.BOMStructureOverrideEnum.kPurchasedBOMStructureOverride:
                    return AWC.BOMStructureEnum.kPurchasedBOMStructure;
                default:
                    {
                        AWC.BOMComp bomComp = bom.CompArray.FirstOrDefault(c => { return c.Id == bomInst.CldId; });
                        return GetCompBOMStruct(bomComp);
                    }
            }
        }

        private void SumUpToExisting(List<FileBOMRow> fbrsExisting, IEnumerable<FileBOMRow> fbrsToAdd)
        {
            // Rows with the same file and UniqueId are merged by adding their counts and totals;
            // non-file components match on UniqueId alone.
            if (fbrsToAdd == null || fbrsToAdd.Count() == 0) return;
            if (fbrsExisting == null) fbrsExisting = new List<FileBOMRow>();

            foreach (FileBOMRow fbrToAdd in fbrsToAdd)
            {
                FileBOMRow exist = null;
                // File components must also match on FileId, so the same UniqueId under different
                // files stays as separate rows.
                if (fbrToAdd.BOMComp.CompTyp == AWC.ComponentTypeEnum.kFileComponent)
                {
                    exist = fbrsExisting.FirstOrDefault(r => { return r.FileId == fbrToAdd.FileId && r.BOMComp.UniqueId.Equals(fbrToAdd.BOMComp.UniqueId); });
                }
                else
                {
                    exist = fbrsExisting.FirstOrDefault(r => { return r.BOMComp.UniqueId.Equals(fbrToAdd.BOMComp.UniqueId); });
                }

                // A row that is merged in is itself the stored row, so later merges change that
                // same object.
                if (exist == null) fbrsExisting.Add(fbrToAdd);
                else
                {
                    exist.TotalQty += fbrToAdd.TotalQty;
                    exist.Quant += fbrToAdd.Quant;
                }
            }
        }

    }
}
