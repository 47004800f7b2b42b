// Stand-in for the vault SDK client's Connection (Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections):
// a signed-in WebServiceManager with its FileManager, user id and vault name.
using Autodesk.Connectivity.WebServicesTools;

namespace Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections
{
    public class Connection
    {
        public Connection(WebServiceManager webServiceManager)
        {
            WebServiceManager = webServiceManager;
            FileManager = new Services.FileManager(this);
        }

        public WebServiceManager WebServiceManager { get; }
        public Services.FileManager FileManager { get; }
        public long UserID => WebServiceManager.UserId;
        public string Vault => WebServiceManager.VaultName;
    }
}
