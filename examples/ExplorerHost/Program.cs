// Does Vault Explorer's part for the ValteNo plug-in and no more: signs in to the stand-in vault server,
// loads the IExplorerExtension classes from ValteNo.dll and offers their commands in its Tools menu.
// Arguments: [server [vault [user [password]]]], by default a fresh server's Administrator.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Connectivity.Explorer.Extensibility;
using Autodesk.Connectivity.WebServicesTools;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;

namespace ExplorerHost
{
    internal static class Program
    {
        /// <summary>
        /// Single-threaded apartment is needed by Windows Forms; the plug-in's result window also
        /// writes to the clipboard, which requires it.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            // Returns argument i or the default; with the single argument "srv" this gives server
            // srv, vault Vault, user Administrator and an empty password.
            string Arg(int i, string dflt) => args.Length > i ? args[i] : dflt;
            var credentials = new UserPasswordCredentials(Arg(0, "localhost"), Arg(1, "Vault"), Arg(2, "Administrator"), Arg(3, ""));
            Application.EnableVisualStyles();
            Application.Run(new MainWindow(new Connection(new WebServiceManager(credentials)), Arg(2, "Administrator")));
        }
    }

    /// <summary>The host's main window; it is also the application and the command context the plug-ins get.</summary>
    internal class MainWindow : Form, IApplication, ICommandContext
    {
        public MainWindow(Connection connection, string userName)
        {
            Connection = connection;
            Text = string.Format("Vault Explorer (stand-in) - {0} on {1}/{2}", userName, connection.WebServiceManager.ServerName, connection.Vault);
            Width = 640;
            Height = 400;
            var tools = new ToolStripMenuItem("Tools");
            MainMenuStrip = new MenuStrip();
            MainMenuStrip.Items.Add(tools);
            Controls.Add(MainMenuStrip);

            // A missing or unloadable ValteNo.dll throws out of this constructor, so the window
            // never opens.
            string plugin = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ValteNo.dll");
            // Each concrete type implementing IExplorerExtension is created through its
            // parameterless constructor.
            var extensions = Assembly.LoadFrom(plugin).GetTypes()
                .Where(t => typeof(IExplorerExtension).IsAssignableFrom(t) && !t.IsAbstract)
                .Select(t => (IExplorerExtension)Activator.CreateInstance(t)).ToList();
            // Startup runs before log-on, and both run before CommandSites: VePlugin sets the
            // thread culture for its resource texts in OnStartup and creates the licence checker
            // its command needs in OnLogOn.
            foreach (IExplorerExtension extension in extensions)
            {
                extension.OnStartup(this);
                extension.OnLogOn(this);
            }
            // A null list counts as no sites, and only Tools-menu sites are shown.
            foreach (CommandSite site in extensions.SelectMany(x => x.CommandSites() ?? Enumerable.Empty<CommandSite>()).Where(s => s.Location == CommandSiteLocation.ToolsMenu))
            {
                ToolStripMenuItem menu = tools;
                // A pull-down site gets its own submenu under its label; otherwise its commands go
                // straight into Tools.
                if (site.DeployAsPulldownMenu) tools.DropDownItems.Add(menu = new ToolStripMenuItem(site.Label));
                // The window is passed as the context, so the command reads this Connection
                // through Application.
                foreach (CommandItem command in site.Commands)
                    menu.DropDownItems.Add(new ToolStripMenuItem(command.Label, command.Image, (s, e) => command.RaiseExecute(this)) { ToolTipText = command.Hint });
            }
            // On close, each extension is told of log-off, then shutdown.
            FormClosed += (s, e) => extensions.ForEach(x => { x.OnLogOff(this); x.OnShutdown(this); });
        }

        public Connection Connection { get; }
        IApplication ICommandContext.Application => this;
        IEnumerable<ISelection> ICommandContext.CurrentSelectionSet => Enumerable.Empty<ISelection>();
    }
}
