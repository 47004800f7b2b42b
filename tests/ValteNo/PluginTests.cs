/*
 * Loads the ValteNo plugin with a minimal host object and checks the commands it registers and
 * what they show. App serves as both the application and the command context, so the plugin's
 * lifecycle calls and command execution can run outside the real client. Dialogs raised by a
 * command are captured through TestUi.Answer and read for their texts instead of waiting for a
 * user.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Connectivity.Explorer.Extensibility;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Tests.VaultCommon;
using ValteNo;
using Xunit;

namespace Tests.ValteNo
{
    /// <summary>The host's side: the application a command runs in.</summary>
    internal class App : IApplication, ICommandContext
    {
        /// <summary>
        /// Set from a signed-in test server for the reservation test and left unset for the About
        /// command.
        /// </summary>
        public Connection Connection { get; set; }
        /// <summary>
        /// The context's application is the same object, so a command sees one host in both roles.
        /// </summary>
        public IApplication Application => this;
        public System.Collections.Generic.IEnumerable<ISelection> CurrentSelectionSet { get; set; }
    }

    public class PluginTests
    {
        /// <summary>
        /// Expects exactly one command site and picks the command whose id ends with the suffix.
        /// </summary>
        internal static CommandItem Command(VePlugin plugin, string idSuffix) =>
            plugin.CommandSites().Single().Commands.Single(c => c.Id.EndsWith(idSuffix));

        [Fact]
        public void CommandSites_PutReservationAndAboutInAToolsPullDown()
        {
            CommandSite site = Assert.Single(new VePlugin().CommandSites());
            Assert.Equal(CommandSiteLocation.ToolsMenu, site.Location);
            Assert.True(site.DeployAsPulldownMenu);
            Assert.Equal("Number Reservation", site.Label);
            Assert.Equal(new[] { "NumberReservation.NumberReservationCmd", "NumberReservation.AboutBox" }, site.Commands.Select(c => c.Id));
            Assert.Equal(new[] { "Number Reservation", "O doplňku" }, site.Commands.Select(c => c.Label));
            Assert.Equal(new[] { "NumberReservation (Z číselníku Vault)", "O doplňku..." }, site.Commands.Select(c => c.Hint));
            Assert.NotNull(site.Commands.First().Image);
        }

        [Fact]
        public void ReservationCommand_AfterLogOn_EndsInTheLicenceRefusal()
        {
            // Both cultures are saved and restored in finally, so anything the plugin's calls set
            // does not carry into later tests.
            CultureInfo culture = CultureInfo.CurrentCulture, uiCulture = CultureInfo.CurrentUICulture;
            var app = new App { Connection = Vlt.SignIn(Vlt.NewServer()) };
            var plugin = new VePlugin();
            string text = null;
            try
            {
                // The lifecycle runs in the host's order: startup, log on, execute, log off,
                // shutdown.
                plugin.OnStartup(app);
                plugin.OnLogOn(app);
                // The answer callback only records the shown form's text and leaves the form
                // unanswered.
                var shown = TestUi.Answer(f => { text = Vlt.Text(f); return false; }, () => Command(plugin, "NumberReservationCmd").RaiseExecute(app));
                Assert.Single(shown);
                plugin.OnLogOff(app);
                plugin.OnShutdown(app);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
                CultureInfo.CurrentUICulture = uiCulture;
            }
            Assert.StartsWith("Doplněk nemá platnou licenci!: ", text);
        }

        [Fact]
        public void AboutCommand_ShowsTheAssemblysValues()
        {
            string[] texts = null;
            // The About form's texts are read from its single table layout, as alternating labels
            // and values.
            TestUi.Answer(f => { texts = f.Controls.OfType<TableLayoutPanel>().Single().Controls.Cast<Control>().Select(c => c.Text).ToArray(); return false; },
                () => Command(new VePlugin(), "AboutBox").RaiseExecute(new App()));
            // The folder is compared with the directory of the loaded plugin assembly, so the test
            // holds wherever it runs.
            string dll = typeof(VePlugin).Assembly.Location;
            Assert.Equal(new[] { "Výrobek:", "ValteNo", "Verze:", "1.0.0.0", "Autor:", "RaldeRio",
                "Popis:", "Tento plugin má rozšiřující funkci rezervace čísel v číselnících Vaultu.",
                "Soubor", "ValteNo.dll", "Složka", Path.GetDirectoryName(dll) }, texts);
        }
    }
}
