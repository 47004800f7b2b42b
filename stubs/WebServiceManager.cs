// Stand-in for the vault SDK client's sign-in (Autodesk.Connectivity.WebServicesTools): a WebServiceManager
// signs in to the stand-in server (VaultServer) and hands out its services.
using System;
using System.Linq;
using Autodesk.Connectivity.WebServices;
using VaultSdk.StandIn;

namespace Autodesk.Connectivity.WebServicesTools
{
    public abstract class WebServiceCredentials
    {
        protected WebServiceCredentials(string serverName, string vaultName) { ServerName = serverName; VaultName = vaultName; }
        public string ServerName { get; }
        public string VaultName { get; }
        /// <summary>The id of the vault user these credentials stand for; fails for an unknown one.</summary>
        internal abstract long SignIn(VaultState vault);
    }

    /// <summary>No vault: enough to list the server's vaults.</summary>
    public class AnonymousCredentials : WebServiceCredentials
    {
        public AnonymousCredentials(string serverName) : base(serverName, null) { }
        internal override long SignIn(VaultState vault) => throw new InvalidOperationException("anonymous sign-in has no vault");
    }

    public class UserPasswordCredentials : WebServiceCredentials
    {
        private readonly string _user, _password;
        public UserPasswordCredentials(string serverName, string vaultName, string userName, string password) : base(serverName, vaultName) { _user = userName; _password = password; }
        internal override long SignIn(VaultState vault)
        {
            User user = vault.Users.FirstOrDefault(u => u.Name.Equals(_user, StringComparison.OrdinalIgnoreCase));
            if (user == null || vault.Passwords[user.Id] != (_password ?? "")) throw new Exception("sign-in failed: unknown user or wrong password");
            return user.Id;
        }
    }

    /// <summary>Signs in as the vault user named like the current OS user.</summary>
    public class WinAuthCredentials : WebServiceCredentials
    {
        public WinAuthCredentials(string serverName, string vaultName) : base(serverName, vaultName) { }
        internal override long SignIn(VaultState vault) =>
            (vault.Users.FirstOrDefault(u => u.Name.Equals(Environment.UserName, StringComparison.OrdinalIgnoreCase)) ?? throw new Exception("sign-in failed: no vault user " + Environment.UserName)).Id;
    }

    public class WebServiceManager : IDisposable
    {
        public WebServiceManager(WebServiceCredentials credentials)
        {
            // Any server name succeeds here, because VaultServer.Get makes a fresh server for a
            // name it has not seen; a real manager fails when no server answers at that name.
            Server = VaultServer.Get(credentials.ServerName);
            if (credentials.VaultName == null) return;
            if (!Server.Vaults.TryGetValue(credentials.VaultName, out VaultState vault)) throw new Exception("sign-in failed: no vault " + credentials.VaultName);
            UserId = credentials.SignIn(vault);
            State = vault;
        }

        internal VaultServer Server { get; }
        /// <summary>The signed-in vault; null when anonymous or disposed.</summary>
        internal VaultState State { get; private set; }
        public string ServerName => Server.Name;
        public string VaultName => State?.Name;
        public long UserId { get; }

        public WebServices.AdminSvc.AdminService AdminService => new WebServices.AdminSvc.AdminService(this);
        public DocumentService DocumentService => new DocumentService(this);
        public DocumentServiceExtensions DocumentServiceExtensions => new DocumentServiceExtensions(this);
        public WebServices.ItemSvc.ItemService ItemService => new WebServices.ItemSvc.ItemService(this);
        public WebServices.ChangeOrderSvc.ChangeOrderService ChangeOrderService => new WebServices.ChangeOrderSvc.ChangeOrderService(this);
        public SecurityService SecurityService => new SecurityService(this);
        public PropertyService PropertyService => new PropertyService(this);
        public CategoryService CategoryService => new CategoryService(this);
        public CustomEntityService CustomEntityService => new CustomEntityService(this);
        public RevisionService RevisionService => new RevisionService(this);
        public JobService JobService => new JobService(this);
        public FilestoreVaultService FilestoreVaultService => new FilestoreVaultService(this);
        public KnowledgeVaultService KnowledgeVaultService => new KnowledgeVaultService(this);
        public InformationService InformationService => new InformationService(this);

        /// <summary>Signs out.</summary>
        public void Dispose() => State = null;
    }
}
