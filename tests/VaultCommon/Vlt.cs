using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.Connectivity.WebServicesTools;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using VaultSdk.StandIn;
using File = Autodesk.Connectivity.WebServices.File;

namespace Tests.VaultCommon
{
    /// <summary>Each test gets a fresh stand-in server; V is its vault "Vault".</summary>
    public abstract class VaultTest
    {
        protected readonly VaultServer Srv = Vlt.NewServer();
        protected VaultState V => Srv["Vault"];
    }

    /// <summary>A fresh stand-in server, sign-in, files, and clicking message box buttons.</summary>
    internal static class Vlt
    {
        public static VaultServer NewServer() => VaultServer.Get("srv" + Guid.NewGuid().ToString("N").Substring(0, 10));

        public static Connection SignIn(VaultServer server, string user = "Administrator", string password = "", string vault = "Vault") =>
            new Connection(new WebServiceManager(new UserPasswordCredentials(server.Name, vault, user, password)));

        public static File AddFile(VaultState vault, string folderPath, string name, string content = "x") =>
            vault.AddFile(vault.AddFolders(folderPath).Id, name, Encoding.UTF8.GetBytes(content), DateTime.Now);

        public static string Content(VaultState vault, File file) => Encoding.UTF8.GetString(vault.Contents[file.Id]);

        public static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "vc" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>A message box's text (the box draws it itself), else the texts of the form's controls.</summary>
        public static string Text(Form form) =>
            form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(form) as string ?? TestUi.Texts(form);

        /// <summary>Clicks the button with this text (without its '&amp;'), if the form has one.</summary>
        public static bool Click(Control form, string text)
        {
            Button button = All(form).OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == text);
            button?.PerformClick();
            return button != null;
        }

        private static Control[] All(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x))).ToArray();
    }
}
