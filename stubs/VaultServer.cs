// Stand-in for the vault server (no server runs here): one in-memory state per server name, which the
// stand-in services of the vault SDK client read and change. Tests and examples fill it in code.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Connectivity.WebServices;
using Autodesk.Connectivity.WebServices.AdminSvc;
using Autodesk.Connectivity.WebServices.ItemSvc;

namespace VaultSdk.StandIn
{
    /// <summary>A server: its vaults by name. A new server holds what a fresh install holds.</summary>
    public class VaultServer
    {
        /// <summary>
        /// The servers exist only in this process's memory, keyed by name regardless of case, so
        /// nothing outlasts the process, unlike a real vault server, which keeps its vaults in a
        /// database.
        /// </summary>
        private static readonly Dictionary<string, VaultServer> _servers = new Dictionary<string, VaultServer>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The server of this name, made fresh on first use.</summary>
        public static VaultServer Get(string name)
        {
            lock (_servers)
            {
                // Any name yields a server, made on the first call and returned again on later
                // calls; a real client given a name with no server behind it fails to connect
                // instead.
                if (!_servers.TryGetValue(name, out VaultServer server)) _servers.Add(name, server = new VaultServer(name));
                return server;
            }
        }

        private VaultServer(string name)
        {
            Name = name;
            AddVault("Vault");
        }

        public string Name { get; }
        public Dictionary<string, VaultState> Vaults { get; } = new Dictionary<string, VaultState>(StringComparer.OrdinalIgnoreCase);
        public VaultState this[string vaultName] => Vaults[vaultName];

        public VaultState AddVault(string name)
        {
            var vault = new VaultState(name);
            Vaults.Add(name, vault);
            return vault;
        }
    }

    /// <summary>One vault's data: a new vault has the root folder "$" and the administrator.</summary>
    public class VaultState
    {
        public const long AdminPermisId = 111;
        private long _lastId;

        public VaultState(string name)
        {
            Name = name;
            Folders.Add(new Folder { Id = NewId(), ParId = -1, Name = "$", FullName = "$", Cat = new CatInfo() });
            AddUser("Administrator", "", true);
        }

        public string Name { get; }
        public long NewId() => ++_lastId;

        public List<User> Users { get; } = new List<User>();
        public Dictionary<long, string> Passwords { get; } = new Dictionary<long, string>();
        public Dictionary<long, List<long>> UserPermisIds { get; } = new Dictionary<long, List<long>>();
        public List<Group> Groups { get; } = new List<Group>();
        public Dictionary<long, List<long>> GroupMemberIds { get; } = new Dictionary<long, List<long>>();

        public List<Folder> Folders { get; } = new List<Folder>();
        public Folder Root => Folders[0];
        public bool UniqueFileNameRequired { get; set; } = true;
        /// <summary>Every version of every file; the latest of a master has the highest VerNum.</summary>
        public List<File> FileVersions { get; } = new List<File>();
        public Dictionary<long, byte[]> Contents { get; } = new Dictionary<long, byte[]>();
        /// <summary>Checked-out file masters: master id to user id.</summary>
        public Dictionary<long, long> CheckedOutBy { get; } = new Dictionary<long, long>();
        /// <summary>File associations: parent master id to child master ids.</summary>
        public Dictionary<long, List<long>> FileChildren { get; } = new Dictionary<long, List<long>>();
        public Dictionary<long, BOM> FileBOMs { get; } = new Dictionary<long, BOM>();

        public List<Item> Items { get; } = new List<Item>();
        public List<UnitOfMeasure> UnitsOfMeasure { get; } = new List<UnitOfMeasure>();
        public List<ChangeOrder> ChangeOrders { get; } = new List<ChangeOrder>();
        public List<Workflow> Workflows { get; } = new List<Workflow>();
        public Dictionary<long, WorkflowInfo> WorkflowInfos { get; } = new Dictionary<long, WorkflowInfo>();
        public List<Routing> Routings { get; } = new List<Routing>();

        public List<LfCycDef> LifeCycleDefs { get; } = new List<LfCycDef>();
        public List<FixedLfCycDef> ItemLifeCycleDefs { get; } = new List<FixedLfCycDef>();
        public List<RevDef> RevDefs { get; } = new List<RevDef>();
        public List<PropDef> PropDefs { get; } = new List<PropDef>();
        public List<PropInst> PropValues { get; } = new List<PropInst>();
        public List<Cat> Cats { get; } = new List<Cat>();
        public List<CustEntDef> CustEntDefs { get; } = new List<CustEntDef>();
        public Dictionary<long, ACL> ACLs { get; } = new Dictionary<long, ACL>();

        public List<NumSchm> FileNumSchms { get; } = new List<NumSchm>();
        public List<NumSchm> ItemNumSchms { get; } = new List<NumSchm>();
        /// <summary>Next auto-generated number per numbering scheme id.</summary>
        public Dictionary<long, long> NextNumbers { get; } = new Dictionary<long, long>();

        public bool JobQueueEnabled { get; set; } = true;
        public List<Job> Jobs { get; } = new List<Job>();
        /// <summary>Persistent ids given out: id to "CLASS:option:entity id".</summary>
        public Dictionary<string, string> PersistentIds { get; } = new Dictionary<string, string>();

        public User AddUser(string name, string password, bool admin = false)
        {
            var user = new User { Id = NewId(), Name = name };
            Users.Add(user);
            Passwords[user.Id] = password;
            UserPermisIds[user.Id] = admin ? new List<long> { AdminPermisId } : new List<long>();
            return user;
        }

        public Group AddGroup(string name, params User[] members)
        {
            var group = new Group { Id = NewId(), Name = name };
            Groups.Add(group);
            GroupMemberIds[group.Id] = members.Select(u => u.Id).ToList();
            return group;
        }

        public Folder AddFolder(long parentId, string name, bool isLib = false, long catId = 0)
        {
            Folder parent = Folders.First(f => f.Id == parentId);
            string fullName = parent.FullName + "/" + name;
            if (Folders.Any(f => f.FullName.Equals(fullName, StringComparison.OrdinalIgnoreCase))) throw new Exception("folder already exists: " + fullName);
            var folder = new Folder { Id = NewId(), ParId = parentId, Name = name, FullName = fullName, IsLib = isLib, Cat = new CatInfo { CatId = catId } };
            Folders.Add(folder);
            return folder;
        }

        /// <summary>Makes the missing folders of a full path like "$/A/B" and returns the last.</summary>
        public Folder AddFolders(string fullPath)
        {
            Folder folder = Root;
            foreach (string name in fullPath.Split('/').Skip(1))
                folder = Folders.FirstOrDefault(f => f.ParId == folder.Id && f.Name.Equals(name, StringComparison.OrdinalIgnoreCase)) ?? AddFolder(folder.Id, name);
            return folder;
        }

        public IEnumerable<File> LatestFiles => FileVersions.GroupBy(f => f.MasterId).Select(g => g.OrderBy(f => f.VerNum).Last());
        public File LatestFile(long masterId) => LatestFiles.First(f => f.MasterId == masterId);

        /// <summary>Adds a new file (version 1) to a folder.</summary>
        public File AddFile(long folderId, string name, byte[] content, DateTime modDate)
        {
            if (LatestFiles.Any(f => f.Name.Equals(name, StringComparison.OrdinalIgnoreCase) && (UniqueFileNameRequired || f.FolderId == folderId)))
                throw new Exception("file name already used: " + name);
            return StoreVersion(NewId(), folderId, name, 1, content, modDate);
        }

        /// <summary>Adds a new version of a file master with the given content.</summary>
        public File AddVersion(long masterId, byte[] content, DateTime modDate)
        {
            File latest = LatestFile(masterId);
            return StoreVersion(masterId, latest.FolderId, latest.Name, latest.VerNum + 1, content, modDate);
        }

        private File StoreVersion(long masterId, long folderId, string name, int verNum, byte[] content, DateTime modDate)
        {
            var file = new File { Id = NewId(), MasterId = masterId, FolderId = folderId, Name = name, VerNum = verNum, VerName = verNum.ToString(), CreateDate = DateTime.Now, ModDate = modDate, FileRev = new FileRev() };
            FileVersions.Add(file);
            Contents[file.Id] = content;
            return file;
        }
    }
}
