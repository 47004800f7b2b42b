// Stand-in for the vault SDK client's web services (Autodesk.Connectivity.WebServices), written from their
// callers: each call reads or changes the signed-in vault's state on the stand-in server (VaultServer).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.Services.Protocols;
using System.Xml;
using Autodesk.Connectivity.WebServices.DocumentSvc;
using Autodesk.Connectivity.WebServicesTools;
using VaultSdk.StandIn;

namespace Autodesk.Connectivity.WebServices
{
    public abstract class ServiceBase
    {
        protected ServiceBase(WebServiceManager manager)
        {
            Manager = manager;
            Url = string.Format("http://{0}/AutodeskDM/Services/v1/{1}.svc", manager.ServerName, GetType().Name);
        }

        protected WebServiceManager Manager { get; }
        protected VaultState State => Manager.State;
        public string Url { get; }

        protected static NumSchm[] SchemesByType(IEnumerable<NumSchm> schemes, NumSchmType type) =>
            schemes.Where(s => type == NumSchmType.All || s.IsAct).ToArray();
    }

    public class DocumentService : ServiceBase
    {
        public DocumentService(WebServiceManager manager) : base(manager) { }

        public Folder GetFolderRoot() => State.Root;
        public Folder GetFolderByPath(string path) =>
            State.Folders.FirstOrDefault(f => f.FullName.Equals(path, StringComparison.OrdinalIgnoreCase)) ?? throw new Exception("folder not found: " + path);
        public Folder AddFolder(string name, long parentId, bool isLib) => State.AddFolder(parentId, name, isLib);
        public Folder[] GetFoldersByIds(long[] ids) => ids.Select(id => State.Folders.First(f => f.Id == id)).ToArray();

        public Folder[] GetFoldersByParentId(long parentId, bool recurse)
        {
            var result = new List<Folder>();
            foreach (Folder child in State.Folders.Where(f => f.ParId == parentId).ToList())
            {
                result.Add(child);
                if (recurse) result.AddRange(GetFoldersByParentId(child.Id, true));
            }
            return result.ToArray();
        }

        public Folder[] GetFoldersByFileMasterId(long masterId) => new[] { State.Folders.First(f => f.Id == State.LatestFile(masterId).FolderId) };
        public bool GetUniqueFileNameRequired() => State.UniqueFileNameRequired;

        /// <summary>
        /// includeHidden is ignored here, so hidden files are listed as well; the vault server
        /// leaves them out when it is false.
        /// </summary>
        public File[] GetLatestFilesByFolderId(long folderId, bool includeHidden) => State.LatestFiles.Where(f => f.FolderId == folderId).ToArray();
        public File[] GetLatestFilesByMasterIds(long[] masterIds) => masterIds.Select(State.LatestFile).ToArray();
        public File[] GetFilesByIds(long[] ids) => ids.Select(id => State.FileVersions.First(f => f.Id == id)).ToArray();

        /// <summary>The latest files at the given full paths; paths holding no file give nothing.</summary>
        public File[] FindLatestFilesByPaths(string[] paths)
        {
            var found = new List<File>();
            foreach (string path in paths)
            {
                int cut = path.LastIndexOf('/');
                Folder folder = State.Folders.FirstOrDefault(f => f.FullName.Equals(path.Substring(0, Math.Max(cut, 0)), StringComparison.OrdinalIgnoreCase));
                File file = folder == null ? null : State.LatestFiles.FirstOrDefault(f => f.FolderId == folder.Id && f.Name.Equals(path.Substring(cut + 1), StringComparison.OrdinalIgnoreCase));
                if (file != null) found.Add(file);
            }
            return found.ToArray();
        }

        /// <summary>Per file id, its children's latest versions (the whole subtree with childRecurse); parents are not listed.</summary>
        public FileAssocArray[] GetRevisionFileAssociationsByIds(long[] fileIds, FileAssociationTypeEnum parentType, bool parentRecurse,
            FileAssociationTypeEnum childType, bool childRecurse, bool includeRelated, bool includeHidden, bool releasedBiased)
        {
            return fileIds.Select(id =>
            {
                var assocs = new List<FileAssoc>();
                // Only childType and childRecurse are read, and includeRelated, includeHidden and
                // releasedBiased change nothing in this stub; the vault server filters by them
                // and, with releasedBiased, prefers released versions over the latest ones.
                if (childType != FileAssociationTypeEnum.None) AddChildren(State.FileVersions.First(f => f.Id == id), childRecurse, assocs);
                return new FileAssocArray { FileAssocs = assocs.ToArray() };
            }).ToArray();
        }

        private void AddChildren(File parent, bool recurse, List<FileAssoc> assocs)
        {
            if (!State.FileChildren.TryGetValue(parent.MasterId, out List<long> children)) return;
            foreach (long childMasterId in children)
            {
                File child = State.LatestFile(childMasterId);
                assocs.Add(new FileAssoc { CldFile = child });
                if (recurse) AddChildren(child, true, assocs);
            }
        }

        public BOM GetBOMByFileId(long fileId) => State.FileBOMs.TryGetValue(fileId, out BOM bom) ? bom : null;

        public NumSchm[] GetNumberingSchemesByType(NumSchmType type) => SchemesByType(State.FileNumSchms, type);

        /// <summary>
        /// Builds a number from the scheme's fields in order; fieldInputs holds one entry per field, read
        /// for free-text and predefined-list fields. Each call advances the scheme's counter.
        /// </summary>
        public string GenerateFileNumber(long schmId, string[] fieldInputs)
        {
            NumSchm schm = State.FileNumSchms.First(s => s.SchmID == schmId);
            var number = new StringBuilder();
            for (int i = 0; i < schm.FieldArray.Length; i++)
            {
                switch (schm.FieldArray[i])
                {
                    case FixedTxtField f: number.Append(f.FixedTxtVal); break;
                    case DelimField f: number.Append(f.DelimVal); break;
                    case WkgrpLabelField f: number.Append(f.Val); break;
                    case AutogenField f:
                        State.NextNumbers.TryGetValue(schmId, out long next);
                        next = Math.Max(next, 1);
                        State.NextNumbers[schmId] = next + 1;
                        number.Append(next.ToString().PadLeft(f.Len, '0'));
                        break;
                    default: number.Append(fieldInputs[i]); break;
                }
            }
            return number.ToString();
        }
    }

    public class DocumentServiceExtensions : ServiceBase
    {
        public DocumentServiceExtensions(WebServiceManager manager) : base(manager) { }

        public Folder AddFolderWithCategory(string name, long parentId, bool isLib, long catId) => State.AddFolder(parentId, name, isLib, catId);

        public void UpdateFolderProperties(long[] folderIds, long[] propDefIds, object[] vals)
        {
            foreach (long folderId in folderIds)
                for (int i = 0; i < propDefIds.Length; i++)
                {
                    State.PropValues.RemoveAll(p => p.EntityId == folderId && p.PropDefId == propDefIds[i]);
                    State.PropValues.Add(new PropInst { EntityId = folderId, PropDefId = propDefIds[i], Val = vals[i] });
                }
        }

        public LfCycDef[] GetAllLifeCycleDefinitions() => State.LifeCycleDefs.ToArray();
    }

    public class SecurityService : ServiceBase
    {
        public SecurityService(WebServiceManager manager) : base(manager) { }
        /// <summary>One ACL per id, null where the entity has none of its own.</summary>
        public ACL[] GetACLsByEntityIds(long[] ids) => ids.Select(id => State.ACLs.TryGetValue(id, out ACL acl) ? acl : null).ToArray();
        public void UpdateACL(long entityId, ACE[] aces, PrpgType prpgType) => State.ACLs[entityId] = new ACL { ACEArray = aces };
    }

    public class PropertyService : ServiceBase
    {
        public PropertyService(WebServiceManager manager) : base(manager) { }
        /// <summary>Entity ids are unique across classes, so the class id only names what the ids are.</summary>
        public PropInst[] GetPropertiesByEntityIds(string entClassId, long[] entityIds) => State.PropValues.Where(p => entityIds.Contains(p.EntityId)).ToArray();
        /// <summary>A null class id gives the definitions of all classes.</summary>
        public PropDef[] GetPropertyDefinitionsByEntityClassId(string entClassId) =>
            State.PropDefs.Where(d => entClassId == null || d.EntClassAssocArray.Any(a => a.EntClassId == entClassId)).ToArray();
    }

    public class CategoryService : ServiceBase
    {
        public CategoryService(WebServiceManager manager) : base(manager) { }
        /// <summary>
        /// activeOnly is ignored, so inactive categories come back too; the vault server leaves
        /// them out when it is true.
        /// </summary>
        public Cat[] GetCategoriesByEntityClassId(string entClassId, bool activeOnly) => State.Cats.Where(c => entClassId == null || c.EntClassIdArray.Contains(entClassId)).ToArray();
    }

    public class CustomEntityService : ServiceBase
    {
        public CustomEntityService(WebServiceManager manager) : base(manager) { }
        public CustEntDef[] GetAllCustomEntityDefinitions() => State.CustEntDefs.ToArray();
    }

    public class RevisionService : ServiceBase
    {
        public RevisionService(WebServiceManager manager) : base(manager) { }
        public RevDefInfo GetAllRevisionDefinitionInfo() => new RevDefInfo { RevDefArray = State.RevDefs.ToArray() };
    }

    public class JobService : ServiceBase
    {
        public JobService(WebServiceManager manager) : base(manager) { }

        public bool GetJobQueueEnabled() => State.JobQueueEnabled;

        /// <summary>Fails with error code 240 while the queue is disabled and 237 when the same job is queued.</summary>
        public void AddJob(string jobType, string description, JobParam[] paramArray, int priority)
        {
            if (!State.JobQueueEnabled) throw VaultFault("240", "job queue not enabled");
            string ParamsKey(JobParam[] ps) => string.Join("\n", ps.Select(p => p.Name + "=" + p.Val));
            if (State.Jobs.Any(j => j.Typ == jobType && ParamsKey(j.ParamArray) == ParamsKey(paramArray))) throw VaultFault("237", "job already queued");
            State.Jobs.Add(new Job { Typ = jobType, Descr = description, ParamArray = paramArray, Priority = priority });
        }

        /// <summary>A server fault whose detail holds sl:sldetail/sl:errorcode.</summary>
        private static SoapException VaultFault(string errorCode, string message)
        {
            const string ns = "urn:vault-standin";
            var doc = new XmlDocument();
            XmlElement detail = doc.CreateElement(SoapException.DetailElementName.Name);
            XmlElement sldetail = doc.CreateElement("sl", "sldetail", ns);
            XmlElement code = doc.CreateElement("sl", "errorcode", ns);
            code.InnerText = errorCode;
            sldetail.AppendChild(code);
            detail.AppendChild(sldetail);
            return new SoapException(message, SoapException.ServerFaultCode, "", detail);
        }
    }

    public class FilestoreVaultService : ServiceBase
    {
        public FilestoreVaultService(WebServiceManager manager) : base(manager) { }
        public KnowledgeVault[] GetAllKnowledgeVaults() => Manager.Server.Vaults.Keys.Select(n => new KnowledgeVault { Name = n }).ToArray();
    }

    public class KnowledgeVaultService : ServiceBase
    {
        public KnowledgeVaultService(WebServiceManager manager) : base(manager) { }

        /// <summary>Persistent ids of files or items: Latest names the master, History the given version.</summary>
        public string[] GetPersistentIds(string entityClassId, long[] entityIds, EntPersistOpt option)
        {
            return entityIds.Select(id =>
            {
                long target = option == EntPersistOpt.History ? id
                    : entityClassId == "FILE" ? State.FileVersions.First(f => f.Id == id).MasterId : State.Items.First(i => i.Id == id).MasterId;
                string key = string.Format("{0}:{1}:{2}", entityClassId, option, target);
                string persistentId = Convert.ToBase64String(Encoding.UTF8.GetBytes(key));
                State.PersistentIds[persistentId] = key;
                return persistentId;
            }).ToArray();
        }
    }

    public class InformationService : ServiceBase
    {
        public InformationService(WebServiceManager manager) : base(manager) { }
    }
}
