/*
 * Vault Explorer extension that adds a Tools-menu pulldown with a number-reservation command and
 * an about box. OnStartup sets the thread cultures, and OnLogOn picks the Culture property and
 * builds the licence checker from the same czVersion flag. The reservation handler relies on that
 * checker, so logon must come before the command runs. The handler then checks the licence, stores
 * the session connection, shows the reservation dialog and reserves numbers only on OK. Every
 * failure in the handler is reported in a message box instead of being thrown to Vault Explorer.
 */
#region "Used libraries"

using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

using Autodesk.Connectivity.Explorer.Extensibility;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;

using ValteNo.Properties;
using System.Threading;
using System.Globalization;
using RaldeRio.LMS;
#endregion

namespace ValteNo
{
    public class VePlugin : IExplorerExtension
    {
        #region "Private fileds"
        /// <summary>
        /// Static and shared by every instance; OnStartup overwrites it with 1029 or 1033 according
        /// to czVersion.
        /// </summary>
        private static CultureInfo cultureInfo = CultureInfo.GetCultureInfo(1029);    // vychozi jazyk pro nove dialogy v celem pluginu   -> 1029 : 1033
        private Connection _connection;
        private CultureInfo _culture;
        /// <summary>
        /// Selects Czech when true and English when false, both for thread cultures in OnStartup
        /// and for Culture and the licence UI language in OnLogOn.
        /// </summary>
        private bool czVersion = true;
        /// <summary>
        /// Created in OnLogOn and read in cmd_numberReservation_Execute, so it stays null until a
        /// logon has happened.
        /// </summary>
        private LicenceChecker licenceChecker;
        /// <summary>
        /// Filled as an out value by CheckLicence on each reservation run.
        /// </summary>
        private RaldeRio.LMS.LicenceChecker.LicenseType licenseType;
        #endregion
        #region "Konstruktor"
        public VePlugin()
        { }
        #endregion
        #region "interface IExplorerExtension"

        /// <summary>
        /// This function is called by Vault Explorer do determine what menu or toolbar commands are to be added to Vault Explorer.
        /// </summary>
        /// <returns>The list of CommandSites to be displayed</returns>
        public IEnumerable<CommandSite> CommandSites()
        {
            // Created before the try so that the method still returns a list, empty if building
            // the site failed, rather than null.
            List<CommandSite> csList = new List<CommandSite>();

            try
            {
                CommandItem cmdItem;
                CommandItem cmdAbout;
                CommandSite cs;

                // Command IDs are prefixed with the internal resource name so they stay distinct
                // from other extensions' commands.
                cmdItem = new CommandItem(Resources._internalName + "." + "NumberReservationCmd", Resources._appName);
                cmdItem.Image = Resources.NumResIco.ToBitmap();
                cmdItem.ToolbarPaintStyle = PaintStyle.TextAndImage;
                // Lets the command stay enabled when several entities are selected.
                cmdItem.MultiSelectEnabled = true;
                cmdItem.Hint = Resources.Cmd_NumberReservationFromVaultNumberScheme;
                cmdItem.Description = Resources.Cmd_NumberReservationFromVaultNumberScheme;
                cmdItem.Execute += cmd_numberReservation_Execute;

                cmdAbout = new CommandItem(Resources._internalName + "." + "AboutBox", 
                                        Resources.Cmd_AboutBox) 
                                        {
                                                        ToolbarPaintStyle = PaintStyle.TextAndImage, 
                                                        Hint = Resources.Cmd_AboutAddin, 
                                                        Description = Resources.Cmd_AboutAddin 
                                        };
                cmdAbout.Execute += cmd_About_Execute;

                // Both commands are grouped in one pulldown in the Tools menu, and only this site
                // is added to the list.
                cs = new CommandSite (Resources._internalName + "." + "UserActionsCommandSite", Resources._appName)
                                        {
                                            Location = CommandSiteLocation.ToolsMenu, 
                                            DeployAsPulldownMenu = true
                                        };

                cs.AddCommand(cmdItem);
                cs.AddCommand(cmdAbout);
                csList.Add(cs);
            }
            catch (Exception e)
            {
                // The format arguments are the app name and the exception text.
                MessageBox.Show(string.Format(Resources.Msg_ErrorDuringLoadAddin, Resources._appName, e.Message), Resources._appName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return csList;
        }

        public IEnumerable<CustomEntityHandler> CustomEntityHandlers()
        {
            // Returns null rather than an empty collection, and the same holds for DetailTabs and
            // HiddenCommands.
            return null;
        }

        public IEnumerable<DetailPaneTab> DetailTabs()
        {
            return null;
        }

        public IEnumerable<string> HiddenCommands()
        {
            return null;
        }

        public void OnLogOff(IApplication application)
        {
           // Drops the stored connection; the next reservation run takes a fresh one from the
           // event context.
           if (Connection != null) Connection = null;
        }

        public void OnLogOn(IApplication application)
        {
            // Culture.LCID then decides the licence checker's UI language, with 1029 giving Czech
            // and anything else English.
            if (czVersion) Culture = System.Globalization.CultureInfo.GetCultureInfo("cs-CZ"); else Culture = System.Globalization.CultureInfo.GetCultureInfo("en-US");
            if (Culture.LCID != 1029) System.Globalization.CultureInfo.GetCultureInfo(1033);
            // inicializace "checker" pro stanoveni typu "licence"
            LicenceChecker.UILanguageEnum uiLanguageEnum = (Culture.LCID == 1029) ? LicenceChecker.UILanguageEnum.uleCzech : LicenceChecker.UILanguageEnum.uleEnglish;
            // Recreated on every logon, replacing any checker from an earlier session.
            licenceChecker = new LicenceChecker("RaldeRio.NumberReservation", "{1BE4045C-4A1F-4786-AC8C-D89E8F911A67}",
                LicenceChecker.LicenceNameType.lntLicenceCheckLocalStrict, "", Resources.ActivationCodeRequest, uiLanguageEnum, "LMS", null);
        }

        public void OnShutdown(IApplication application)
        {
            
        }

        public void OnStartup(IApplication application)
        {
            if (czVersion)
            {
                // The UI culture drives resource lookups on this thread, and the plain culture
                // drives number and date formatting.
                cultureInfo = System.Globalization.CultureInfo.GetCultureInfo(1029);     // cs-CZ
                System.Threading.Thread.CurrentThread.CurrentUICulture = cultureInfo;
                System.Threading.Thread.CurrentThread.CurrentCulture = cultureInfo;
            }
            else
            {
                cultureInfo = System.Globalization.CultureInfo.GetCultureInfo(1033);     // en-US
                System.Threading.Thread.CurrentThread.CurrentUICulture = cultureInfo;
                System.Threading.Thread.CurrentThread.CurrentCulture = cultureInfo;
            }
        }
        #endregion
        #region "Přiřazené události"

        // This function is called when the user selects the new custom command
        private void cmd_numberReservation_Execute(object sender, CommandItemEventArgs e)
        {
            try
            {
                string errMsg = null;
                // získání "Type" licence
                bool retLicOk = licenceChecker.CheckLicence(out licenseType, out errMsg);
                // Throwing sends control to the catch below, so an invalid licence ends in a
                // message box and no dialog is opened.
                if (retLicOk == false) throw new Exception(
                        string.Format("{0}: {1}", 
                            Resources.Msg_IvalidLic, errMsg)
                            );

                // Taken from the command context on each run so that the latest logged-on session
                // is used.
                Connection = e.Context.Application.Connection;

                if (Connection == null)
                    throw new Exception(Resources.Msg_FailSuperordinateConnectionToVault);
              
                // The dialog gets the connection straight from the context, which is the same
                // reference just stored in Connection.
                using (NumberReservationDialog numberReservation = new NumberReservationDialog(e.Context.Application.Connection))
                {
                  if (numberReservation.ShowDialog() == DialogResult.OK)
                  {
                            // Reservation happens only after the user confirms with OK; cancelling
                            // the dialog leaves nothing reserved.
                            numberReservation.NumberReservation();   
                  }
                }
            }
            catch (Exception ex)
            {
              // Catches licence, connection and dialog errors alike, including a null
              // licenceChecker when no logon has happened.
              MessageBox.Show(ex.Message, Resources._appName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        // This function is called when the user selects the new custom command
        private void cmd_About_Execute(object sender, CommandItemEventArgs e)
        {
            // The executing assembly is passed so the form can show this plug-in's own assembly
            // details.
            using (AboutForm dl_about = new AboutForm(Assembly.GetExecutingAssembly()))
            {
                dl_about.ShowDialog();
                dl_about.Dispose();
            }
        }

        #endregion

        #region Vlastnosti
        /// <summary>
        /// Připojení k aktivnímu "trezoru"
        /// </summary>
        Connection Connection { get => _connection; set => _connection = value; }
        /// <summary>
        /// Jazyk v jakém budou dialogy i doplnek
        /// </summary>
        public CultureInfo Culture { get => _culture; private set => _culture = value; }

        #endregion

    }
}
