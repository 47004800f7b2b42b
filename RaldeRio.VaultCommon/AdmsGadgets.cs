/*
 * Static helpers built on an Autodesk Vault connection and its web services. They look up users
 * and groups, turn product restrictions into a severity and text, create missing folder paths,
 * upload a local file as a new file or a new version, and download a file through a temp file.
 * They also compose client links, collect model dependencies, unlock entities through SQL and read
 * codes from SOAP faults. The methods keep no shared state, so they can be called in any order,
 * each relying only on the connection or service passed in. Most failures are caught and returned
 * as false, a fallback value or a message naming the failed step. UserIsAdministrator and
 * ShowInternals differ: one rethrows and the other shows the error.
 */
using Autodesk.Connectivity.WebServices;
using Autodesk.Connectivity.WebServices.AdminSvc;
using Autodesk.Connectivity.WebServices.ChangeOrderSvc;
using Autodesk.Connectivity.WebServices.DocumentSvc;
using Autodesk.Connectivity.WebServices.ItemSvc;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.DataManagement.Client.Framework.Vault.Settings;
using RaldeRio.MfgCommon;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Services.Protocols;
using System.Windows.Forms;
using System.Xml;
using File = Autodesk.Connectivity.WebServices.File;

namespace RaldeRio.VaultCommon
{
    /// <summary>
    /// Holds only static methods plus three nested enums; of the enums, ProductRestrict is the
    /// result type of HardProductRestrictionFound.
    /// </summary>
    public class AdmsGadgets
    {
        #region --- USERS ---

        /// <summary>
        /// Wraps GetUserByUserId for display use: a failed lookup yields the text N/A instead of an
        /// exception or null user.
        /// </summary>
        public static string GetUserNameByUserId(Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection cn, long userID)
        {
            User u = null;
            if (AdmsGadgets.GetUserByUserId(cn, userID, out u)) return u.Name;
            else return "N/A";
        }

        /// <summary>
        /// vrací uživatele dle Id pod kterým je
        /// </summary>
        /// <param name="cn"></param>
        /// <param name="userID"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public static bool GetUserByUserId(Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection cn, long userID, out User user)
        {
            // res stays false unless a matching user is actually found, so any exception below
            // leaves the method returning false with user null.
            bool res = false;
            user = null;

            try
            {
                // Every user is fetched from the admin service and filtered locally, so each call
                // costs a full user list round trip.
                var users = cn.WebServiceManager.AdminService.GetAllUsers();
                // First throws when no user has this Id; that exception lands in the catch below,
                // which logs it and keeps the result false.
                user = users.First(u => u.Id == userID);
                if (user != null) res = true;
            }
            catch (Exception ex)
            {
                // Failures are only logged as fatal to the local app data log; the caller sees
                // just the false result.
                Logger.WriteLog(Filer.eFileLocation.LocalAppData, Logger.eLogLevel.LogFatal, "AdmsGadgets.GetUserByUserId: " + ex.Message, ex);
            }

            return res;
        }
        /// <summary>
        /// zjistí zda je aktuální uživatel adminem
        /// </summary>
        /// <param name="cn"></param>
        /// <returns></returns>
        public static bool UserIsAdministrator(Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection cn)
        {
            // Uses the Id of the user logged in on this connection.
            return UserIsAdministrator(cn, cn.UserID);
        }
        /// <summary>
        /// zjistí zda je uživatel adminem
        /// </summary>
        /// <param name="cn"></param>
        /// <param name="userID"></param>
        /// <returns></returns>
        public static bool UserIsAdministrator(Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection cn, long userID)
        {
            bool bIsAdmin = false;
            Permis[] permArray;

            try
            {
                // Reads the permission list granted to the given user from the admin service.
                permArray = cn.WebServiceManager.AdminService.GetPermissionsByUserId(userID);
                // The user counts as administrator when any returned permission has Id 111; an
                // empty permission array gives false.
                bIsAdmin = permArray.Any(n => n.Id == 111);
            }
            catch (Exception ex)
            {
                // Unlike the other user lookups, failures are rethrown with the method name
                // prefixed; only the message is kept, not the inner exception.
                throw new Exception("UserIsAdministrator(): " + ex.Message);

            }
            return bIsAdmin;
        }

        internal static bool UserIsMemberOfGroup(Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection cn, string groupName)
        {
            // Checks the user logged in on this connection.
            return UserIsMemberOfGroup(cn, cn.UserID, groupName);
        }

        /// <summary>
        /// Finds the group by name, reads its member users and reports whether userId is among
        /// them.
        /// </summary>
        internal static bool UserIsMemberOfGroup(Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections.Connection cn, long userId, string groupName)
        {
            // Any exception from either service call is swallowed and res stays false, so false
            // covers both "not a member" and "lookup failed".
            bool res = false;

            try
            {
                Group group = cn.WebServiceManager.AdminService.GetGroupByName(groupName);
                User[] users = cn.WebServiceManager.AdminService.GetMemberUsersByGroupId(group.Id);
                // Membership is decided by matching user Id only; the group's user list is scanned
                // in memory.
                if (users.Where(u => u.Id == userId).Count() > 0) res = true;

            }
            catch { ; }

            return res;
        }

        #endregion

        #region --- lifecycle restrictions ---

        public enum LifeCycleId { WorkInProgress, InReview, Released, Obsolete }
        /// <summary>
        /// Severity reported by HardProductRestrictionFound: nothing found, only warnings, or
        /// restrictions that block the edit.
        /// </summary>
        public enum ProductRestrict { NoRestriction, WarningRestrictions, HardRestrictions }
        public enum VaultProduct { Basic, Workgroup, Professional }

        /// <summary>
        /// zjistí restrikce na soubory
        /// </summary>
        /// <param name="editableItems">editovatelné položky</param>
        /// <param name="updatedItems">dodatečné položky</param>
        /// <param name="primaryRestrictions">hard restrikce</param>
        /// <param name="warnings">warning restrikce</param>
        /// <param name="optionalRestrictions">optional restrikce</param>
        /// <param name="optionalItems">dodatečné položky z opt asociací</param>
        /// <param name="sInfo">textový popis nalezených restrikcí</param>
        /// <returns>nelze editovat WIP/edit/update asoc</returns>
        public static ProductRestrict HardProductRestrictionFound(
            ref List<Item> editableItems, ref List<Item> updatedItems,
            ProductRestric[] primaryRestrictions,
            ProductRestric[] warnings,
            ProductRestric[] optionalRestrictions, Item[] optionalItems,
            ref string sInfo)
        {
            // sInfo is reset first, so it only ever describes the restrictions from the branch
            // chosen below.
            sInfo = "";
            ProductRestrict pRestrict = ProductRestrict.NoRestriction;

            // The three arrays are checked in fixed priority: primary restrictions first, then
            // optional ones, then warnings. Only the first non-empty array is described in sInfo
            // and decides the result, and the rest are ignored.
            if (primaryRestrictions.Length > 0)
            {
                pRestrict = ProductRestrict.HardRestrictions;
                foreach (ProductRestric mPr in primaryRestrictions)
                {
                    string sObject, sDesc;
                    GetProductRestrict(mPr, out sObject, out sDesc);
                    // Primary entries are separated by " | ", while the other two branches use ";
                    // ".
                    sInfo += sObject + ": " + sDesc + " | ";
                }
                return pRestrict;
            }
            else if (optionalRestrictions.Length > 0)
            {
                // Optional restrictions are also reported as hard. For example, with no primary
                // restrictions, two optional ones and three warnings, the result is
                // HardRestrictions, sInfo lists the two optional entries, and the warnings are not
                // read.
                pRestrict = ProductRestrict.HardRestrictions;
                foreach (ProductRestric optPr in optionalRestrictions)
                {
                    string sObject, sDesc;
                    AdmsGadgets.GetProductRestrict(optPr, out sObject, out sDesc);
                    sInfo += sObject + ": " + sDesc + "; ";
                }
                // In the optional branch every optional item is appended to editableItems without
                // a duplicate check; updatedItems is untouched.
                foreach (var optItem in optionalItems) editableItems.Add(optItem);
                return pRestrict;
            }
            else if (warnings.Length > 0)
            {
                // Reached only when primary and optional arrays are both empty; warnings alone
                // give WarningRestrictions.
                pRestrict = ProductRestrict.WarningRestrictions;
                foreach (ProductRestric warnPr in warnings)
                {
                    string sObject, sDesc;
                    AdmsGadgets.GetProductRestrict(warnPr, out sObject, out sDesc);
                    sInfo += sObject + ": " + sDesc + "; ";
                }
                // In the warning branch the optional items go to updatedItems instead of
                // editableItems.
                foreach (var itm in optionalItems) updatedItems.Add(itm);
                return pRestrict;
            }

            // All three arrays empty: NoRestriction, sInfo stays empty and neither list is
            // changed.
            return ProductRestrict.NoRestriction;
        }

        public static void GetProductRestrict(ProductRestric oPr, out string sObjectName, out string sRestrictDescription)
        {
            // The object name is always the first parameter, so ParamArray must have at least one
            // element, and at least three for SECURITY0_FILE35.
            switch (oPr.Code)
            {
                case ProductRestricCode.SECURITY0_FILE25:

                    string allParameters = "";
                    // Joins every parameter with a trailing space; for code X with parameters
                    // "a.ipt" and "b" the description becomes "X a.ipt b ".
                    for (int i = 0; i < oPr.ParamArray.Length; i++) allParameters = allParameters + oPr.ParamArray[i].ToString() + " ";
                    sObjectName = oPr.ParamArray[0].ToString();
                    sRestrictDescription = oPr.Code.ToString() + " " + allParameters;

                    break;
                case ProductRestricCode.SECURITY0_FILE35:

                    sObjectName = oPr.ParamArray[0].ToString();
                    // The text means "locked by user" and the third parameter is appended
                    // directly, with no separating space.
                    sRestrictDescription = "uzamčeno uživatelem" + oPr.ParamArray[2].ToString();

                    break;
                default:

                    // allParameters was declared in the first case section; switch sections share
                    // one scope, so it is reassigned here rather than redeclared.
                    allParameters = "";
                    for (int i = 0; i < oPr.ParamArray.Length; i++) allParameters = allParameters + oPr.ParamArray[i].ToString() + " ";
                    sObjectName = oPr.ParamArray[0].ToString();
                    sRestrictDescription = oPr.Code.ToString() + " " + allParameters;

                    break;
            }

        }

        /// <summary>
        /// Marked obsolete with error set to true, so any call to it fails to compile; it maps each
        /// lifecycle definition Id to its display name.
        /// </summary>
        [Obsolete("GetLifeCycleDefsDictionary", true)]
        public static Hashtable GetLifeCycleHashTable(ItemService oItmSvc)
        {
            Hashtable htLifeCycleIdName = new Hashtable();

            FixedLfCycDef lifeCyc;

            FixedLfCycDef[] allLifeCyclces = oItmSvc.GetAllLifeCycleDefinitions();
            for (int i = 0; i < allLifeCyclces.Length; i++)
            {
                lifeCyc = allLifeCyclces[i];
                // Hashtable.Add throws on a repeated Id, so duplicate Ids from the service would
                // abort the whole method.
                htLifeCycleIdName.Add(lifeCyc.Id, lifeCyc.DispName);
            }

            return htLifeCycleIdName;
        }

        /// <summary>
        /// Maps each lifecycle definition Id to the whole definition object; Dictionary.Add throws
        /// if the service returns the same Id twice.
        /// </summary>
        public static Dictionary<long, FixedLfCycDef> GetLifeCycleDefsDictionary(ItemService oItmSvc)
        {
            Dictionary<long, FixedLfCycDef> htLifeCycleIdName = new Dictionary<long, FixedLfCycDef>();

            FixedLfCycDef lifeCyc;

            FixedLfCycDef[] allLifeCyclces = oItmSvc.GetAllLifeCycleDefinitions();
            for (int i = 0; i < allLifeCyclces.Length; i++)
            {
                lifeCyc = allLifeCyclces[i];
                htLifeCycleIdName.Add(lifeCyc.Id, lifeCyc);
            }

            return htLifeCycleIdName;
        }


        #endregion - lifecycle restrictions ---

        #region --- folders ---


        //create the target folder path
        public static long FolderAvailable(DocumentService oDocSvc, string sVaultFolder)
        {

            // Returns the Id of the folder at sVaultFolder, creating each missing folder along the
            // path; the path must begin with a two-character root such as "$/".
            long _RetVal = 0;

            // A trailing slash is ensured so the loop below finds a slash after the last folder
            // name too.
            string sFolder = sVaultFolder.EndsWith("/") ? sVaultFolder : sVaultFolder + "/";

            try
            {
                // If the whole path already exists its Id is returned at once; any lookup
                // exception is taken to mean "missing" and falls through.
                _RetVal = oDocSvc.GetFolderByPath(sVaultFolder).Id;
                return _RetVal;
            }
            catch
            {
            }

            // file's holder folder not found -> create the vault folder path

            int i = 1;
            // i starts at 1, so the search for the next slash begins at index 2 and skips the root
            // "$/". For "$/A/B/", j is 3 and the first prefix checked is "$/A".
            int j = sFolder.IndexOf("/", i + 1);

            //get root (also after vault is created vault manager has to log out & in)
            _RetVal = oDocSvc.GetFolderRoot().Id;

            //pre-create any missing folders
            while (j > 0)
            {
                try
                {
                    // Existing levels are only looked up, so only missing folders are created, and
                    // each becomes the parent for the next level.
                    _RetVal = oDocSvc.GetFolderByPath(sFolder.Substring(0, j)).Id;
                }
                catch
                {
                    // The new folder's name is the text between the previous slash and this one.
                    // For "$/A/B/": "A" is added under the root, then with i=3 and j=5 "B" is
                    // added under A, then j becomes -1 and B's Id is returned.
                    _RetVal = oDocSvc.AddFolder(sFolder.Substring(i + 1, j - (i + 1)), _RetVal, false).Id;
                }
                i = j;
                j = sFolder.IndexOf("/", i + 1);
            }

            return _RetVal;
        }

        /// <summary>
        /// Any exception from the lookup is reported as false, with folder left null.
        /// </summary>
        public static bool FolderExists(DocumentService docSvc, string folderPath, out Folder folder)
        {
            folder = null;
            try
            {
                folder = docSvc.GetFolderByPath(folderPath);
                return true;
            }
            catch { }

            return false;
        }
        #endregion

        #region --- upload/download ---

        public static bool FileUploadedIntoAdmsFolder(Connection vltCn, string sourceFullFileName, 
            ref string targetVaultPath, 
            string vaultFileName, DateTime lastWrite, string vaultComment, 
            FileClassification mFileType, 
            bool bUserCanInteract,
            ref string sErrMsg)
        {
            // Starts true and only the catch sets it false, so every path that finishes without an
            // exception counts as uploaded.
            bool bUploaded = true;
            // step names the current stage; on failure the message reads like "verify target
            // folder: target folder does not exist: ...".
            string step = "init";

            try
            {

                // A null comment is turned into an empty string before it is passed to the vault.
                if (string.IsNullOrEmpty(vaultComment)) vaultComment = "";

                step = "verify source file";
                if (!System.IO.File.Exists(sourceFullFileName)) throw new Exception("file not found: " + sourceFullFileName);
                // An empty vault name defaults to the source file's own name, and
                // DateTime.MinValue for lastWrite means "use the file's last write time".
                if (string.IsNullOrEmpty(vaultFileName)) vaultFileName = Path.GetFileName(sourceFullFileName);
                if (lastWrite == DateTime.MinValue) lastWrite = System.IO.File.GetLastWriteTime(sourceFullFileName);

                step = "verify target folder";
                Folder targetFolder = null;

                try
                {
                    // The target folder must already exist; this method does not create it, though
                    // FolderAvailable can.
                    targetFolder = vltCn.WebServiceManager.DocumentService.GetFolderByPath(targetVaultPath);
                }
                catch
                {
                    throw new Exception("target folder does not exist: " + targetVaultPath);
                }


                //vaulted file name uniqueness per vault
                bool bVaultedFileUploadedInto_TargetFolder = false;
                List<string> vaultedFilePaths;

                // When the search returns 0 the name is not yet in the vault anywhere and the file
                // is simply added to the target folder.
                if (Searches.GetFoldersContainingFile(vltCn, vaultFileName, out vaultedFilePaths) == 0)
                {
                    // file has to be uploaded
                    bVaultedFileUploadedInto_TargetFolder = true;
                }
                else
                {

                    // If the name already exists in the target folder itself, the flag stays false
                    // and the file is checked in as a new version of that copy.
                    if (!vaultedFilePaths.Contains(targetVaultPath))
                    {
                        // When the vault requires unique file names, the file cannot be added
                        // beside the existing copy. The only options are redirecting to the first
                        // folder found or failing.
                        if (vltCn.WebServiceManager.DocumentService.GetUniqueFileNameRequired())
                        {
                            if (bUserCanInteract)
                            {
                                string sMsg = string.Format("{0}\r\n\r\nUnique file names required in Vault. File found in another folder ({1}).\n\nUpload the file into this folder ?"
                                    , vaultFileName, vaultedFilePaths[0]);
                                if (MessageBox.Show(sMsg, Application.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.OK)
                                {
                                    // targetVaultPath is a ref parameter, so the caller sees the
                                    // new folder. The flag stays false, so the file becomes a new
                                    // version of the copy in that folder.
                                    targetVaultPath = vaultedFilePaths[0];
                                }
                                else
                                    throw new Exception("upload cancelled by the user");
                            }
                            else
                                throw new Exception("file can be uploaded only into folder " + vaultedFilePaths[0]);
                        }
                        else
                        {
                            // Without the unique name rule: Yes redirects to the existing copy as
                            // a new version, No adds a second file into the target folder, Cancel
                            // aborts. A non-interactive call always adds to the target folder.
                            if (bUserCanInteract)
                            {
                                string sMsg = string.Format("{0}\r\n\r\nFile found in another folder ({1}).\n\nUpload the file into this folder ?\n\nYes: change target folder\nNo: keep target folder\nExit: abort file upload"
                                    , vaultFileName, vaultedFilePaths[0]);

                                switch (MessageBox.Show(sMsg, Application.ProductName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1))
                                {
                                    case DialogResult.Yes:
                                        targetVaultPath = vaultedFilePaths[0];
                                        break;
                                    case DialogResult.No:
                                        bVaultedFileUploadedInto_TargetFolder = true;
                                        break;
                                    case DialogResult.Cancel:
                                        throw new Exception("upload cancelled by the user");
                                }
                            }
                            else
                                bVaultedFileUploadedInto_TargetFolder = true;
                        }
                    }
                }

                // Wraps the originally resolved target folder as the framework entity that AddFile
                // needs; it is only used on the add branch.
                Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.Folder pobjfolderTarget = new Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.Folder(vltCn, targetFolder);



                if (bVaultedFileUploadedInto_TargetFolder)
                {

                    step = "upload file (Add)";

                    // The stream is closed once the file is added, so the local file is not left locked.
                    using (Stream m_stream = System.IO.File.Open(sourceFullFileName, FileMode.Open, FileAccess.Read))
                    {
                        // The file content is read from the open stream; the file is added with
                        // the given name, comment and last write time.
                        var vaultedFile = vltCn.FileManager.AddFile(pobjfolderTarget, vaultFileName, vaultComment,
                                    lastWrite, null, null, FileClassification.None, false, m_stream);
                    }
                    bUploaded = true;
                }
                else
                {
                    step = "upload file (checkout the old version)";

                    // Finds the latest version at the target path joined with the name by "/";
                    // this relies on the earlier search having located the file there.
                    File existingFile = vltCn.WebServiceManager.DocumentService.FindLatestFilesByPaths(new string[] { targetVaultPath + "/" + vaultFileName }).FirstOrDefault();
                    Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.FileIteration iExisting = new Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.FileIteration(vltCn, existingFile);

                    // A checkout by the current user is reused as is; a checkout by another user
                    // stops the upload with an error.
                    if (iExisting.IsCheckedOut)
                    {
                        if (iExisting.CheckedOutUserId != vltCn.UserID) throw new Exception(iExisting.EntityName + " file checkedout by another user");
                    }
                    else
                    {
                        Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.FileIteration fileToCheckOut = new Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.FileIteration(vltCn, existingFile);

                        // Otherwise the file is checked out through AcquireFiles, and the
                        // resulting iteration replaces iExisting so the checkin below works on the
                        // checked-out version.
                        AcquireFilesSettings s1 = new AcquireFilesSettings(vltCn, true);
                        s1.DefaultAcquisitionOption = AcquireFilesSettings.AcquisitionOption.Checkout;
                        s1.AddFileToAcquire(fileToCheckOut, AcquireFilesSettings.AcquisitionOption.Checkout);

                        Autodesk.DataManagement.Client.Framework.Vault.Results.AcquireFilesResults AquiredFiles = vltCn.FileManager.AcquireFiles(s1);
                        if (AquiredFiles.IsCancelled) throw new Exception("file cannot be checkedout");
                        else
                            iExisting = AquiredFiles.FileResults.FirstOrDefault().NewFileIteration;
                    }

                    // Both the existing-checkout and fresh-checkout paths reach this checkin.
                    step = "upload file (checkin)";

                    //checkin the new version
                    Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.FileIteration vaultedFile = vltCn.FileManager.CheckinFile(iExisting, vaultComment, false, null, null, true,
                            vaultFileName, FileClassification.None, false,
                            new Autodesk.DataManagement.Client.Framework.Currency.FilePathAbsolute(sourceFullFileName));
                }

            }
            catch (Exception ex)
            {
                // Every failure, including user cancel, becomes false plus "step: message" in
                // sErrMsg; nothing is logged here.
                sErrMsg = string.Format("{0}: {1}", step, ex.Message);
                bUploaded = false;
            }
            return bUploaded;
        }

        /// <summary>
        /// Resolves a full vault path to its latest version and downloads it into downloadPath
        /// under the vault file's own name, delegating to the overload below.
        /// </summary>
        public static bool FileDownloadedToLocalDir(Connection vltCn, string vaultFileFullName, bool checkoutFile, string downloadPath, out string errMsg)
        {
            bool downLoadResult = true;

            try
            {

                var vaultedFiles = vltCn.WebServiceManager.DocumentService.FindLatestFilesByPaths(new string[] { vaultFileFullName });

                // A missing file is reported with a message meaning "file not found"; the catch
                // turns it into false and also logs it.
                if (vaultedFiles == null || vaultedFiles.Length == 0) throw new Exception("soubor nenalezen: " + vaultFileFullName);

                // The local name is always the vault name; to save under another name call the
                // overload that takes a full local path.
                string downloadAsFfn = Path.Combine(downloadPath, vaultedFiles[0].Name);

                downLoadResult = FileDownloadedToLocalDir(vltCn, vaultedFiles[0], checkoutFile, downloadAsFfn, out errMsg);

            }
            catch (Exception ex)
            {
                downLoadResult = false;
                errMsg = ex.Message;
                RaldeRio.MfgCommon.Logger.WriteLog(RaldeRio.MfgCommon.Filer.eFileLocation.LocalAppData, RaldeRio.MfgCommon.Logger.eLogLevel.LogFatal, "FileDownloadedToLocalDir", ex);
            }

            return downLoadResult;
        }

        /// <summary>
        /// download souboru z vaultu do lokální složky
        /// </summary>
        /// <param name="vltCn"></param>
        /// <param name="vaultedFile"></param>
        /// <param name="checkoutFile"></param>
        /// <param name="downloadAsFfn"></param>
        /// <param name="errMsg"></param>
        /// <returns></returns>
        public static bool FileDownloadedToLocalDir(Connection vltCn, 
            Autodesk.Connectivity.WebServices.File vaultedFile, 
            bool checkoutFile, 
            string downloadAsFfn, out string errMsg)
        {
            bool downLoadResult = true;
            errMsg = "";
            string step = "init";

            try
            {

                step = "CheckDestinationFolderExists";
                // The folder of the destination path must be reported usable by Filer; its message
                // becomes the error otherwise.
                if (!RaldeRio.MfgCommon.Filer.FileFolderAvailable(downloadAsFfn, out errMsg)) throw new Exception(errMsg);

                //STEP DeleteExistingFile
                step = "DeleteExistingFile";
                // Any existing local file is removed first, because File.Copy below is called
                // without overwrite and would throw if the target existed.
                if (!RaldeRio.MfgCommon.Filer.DeleteFile(downloadAsFfn, ref errMsg)) throw new Exception(errMsg);

                step = "GetTempFileName";
                // GetTempFileName creates an empty file with a unique name; only the name is kept,
                // and the file is deleted next so the download writes a fresh file at that path.
                string tempFileName = Path.GetTempFileName();

                step = "DelTempFileName";
                System.IO.File.Delete(tempFileName);

                step = "GetFileIterationObject";
                Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.FileIteration sourceFileIteration = new Autodesk.DataManagement.Client.Framework.Vault.Currency.Entities.FileIteration(vltCn, vaultedFile);

                step = "GetAcquireFilesSettings";
                Autodesk.DataManagement.Client.Framework.Vault.Settings.AcquireFilesSettings m_FileAquisitioSettings = new Autodesk.DataManagement.Client.Framework.Vault.Settings.AcquireFilesSettings(vltCn, true);

                // With checkout the Checkout flag is combined with Download, so the vault also
                // marks the file checked out to this user; otherwise it is only downloaded.
                if (checkoutFile)
                {
                    m_FileAquisitioSettings.DefaultAcquisitionOption =
                        Autodesk.DataManagement.Client.Framework.Vault.Settings.AcquireFilesSettings.AcquisitionOption.Download
                        | Autodesk.DataManagement.Client.Framework.Vault.Settings.AcquireFilesSettings.AcquisitionOption.Checkout;

                    m_FileAquisitioSettings.AddFileToAcquire(sourceFileIteration,
                          Autodesk.DataManagement.Client.Framework.Vault.Settings.AcquireFilesSettings.AcquisitionOption.Download
                          | Autodesk.DataManagement.Client.Framework.Vault.Settings.AcquireFilesSettings.AcquisitionOption.Checkout,
                          new Autodesk.DataManagement.Client.Framework.Currency.FilePathAbsolute(tempFileName));
                }
                else
                {
                    m_FileAquisitioSettings.DefaultAcquisitionOption =
                         Autodesk.DataManagement.Client.Framework.Vault.Settings.AcquireFilesSettings.AcquisitionOption.Download;

                    m_FileAquisitioSettings.AddFileToAcquire(sourceFileIteration,
                          Autodesk.DataManagement.Client.Framework.Vault.Settings.AcquireFilesSettings.AcquisitionOption.Download,
                          new Autodesk.DataManagement.Client.Framework.Currency.FilePathAbsolute(tempFileName));
                }



                step = "AcquireFiles";
                // The returned result is not examined; success is judged by the copy and the final
                // existence check below.
                Autodesk.DataManagement.Client.Framework.Vault.Results.AcquireFilesResults result = vltCn.FileManager.AcquireFiles(m_FileAquisitioSettings);



                // step carries both paths, so a copy failure message shows the source and the
                // destination.
                step = string.Format("CopyToDestinationFolder|{0}>{1}", tempFileName, downloadAsFfn);
                // Copy File
                System.IO.File.Copy(tempFileName, downloadAsFfn);


                step = string.Format("SetAttributes|{0}", downloadAsFfn);
                // Set Attributes (or else compare errors are given because of ReadOnly)
                System.IO.File.SetAttributes(downloadAsFfn, FileAttributes.Normal);


                step = string.Format("SetCreationTime|{0}", downloadAsFfn);
                // Set Timestamp
                System.IO.File.SetCreationTime(downloadAsFfn, vaultedFile.CreateDate);
                System.IO.File.SetLastWriteTime(downloadAsFfn, vaultedFile.ModDate);


                step = string.Format("DeleteTempFile|{0}", tempFileName);
                // A temp file that cannot be deleted turns the whole call into a failure, even
                // though the destination file was already written.
                if (!RaldeRio.MfgCommon.Filer.DeleteFile(tempFileName, ref errMsg)) throw new Exception(errMsg);


                step = "FinalCheckFileDownloaded";
                if (!System.IO.File.Exists(downloadAsFfn)) throw new Exception("File not found: " + downloadAsFfn);

                // Clears any text the Filer helpers left in errMsg, so success always returns an
                // empty message.
                errMsg = string.Empty;

            }
            catch (Exception ex)
            {
                // Failures are returned as "FileDownloadedToLocalDir/step: message" and are not
                // logged by this overload.
                errMsg = string.Format("FileDownloadedToLocalDir/{0}: {1}", step, ex.Message);
                downLoadResult = false;
            }

            return downLoadResult;
        }
        /// <summary>
        /// vrátí vault folder + komplet název souboru (bez serveru)
        /// </summary>
        /// <param name="docSvc"></param>
        /// <param name="vaultedFile"></param>
        /// <returns></returns>
        public static string GetVaultFullFileName(DocumentService docSvc, File vaultedFile, bool addRevNum, string srcFileRevForDwf)
        {

            // Builds "folder/name[rev].ext" without the server part. For "Part.ipt" with revision
            // B in folder "$/Designs" and addRevNum true, the result is "$/Designs/Part[B].ipt".
            string vaultedFileName = vaultedFile.Name;
            // A null srcFileRevForDwf falls back to the file's own revision label; a non-null
            // value is used instead of it.
            if (srcFileRevForDwf==null) srcFileRevForDwf = vaultedFile.FileRev.Label;
            string strRev = (addRevNum ? String.Format("[{0}]", srcFileRevForDwf) : "");
            int dotPos = vaultedFileName.LastIndexOf(".");

            // The revision is inserted before the last dot only when there is a dot that is not
            // the last character; "Part" gives "Part[B]" and "Part." gives "Part.[B]".
            if (dotPos > -1 && dotPos < vaultedFileName.Length - 1)
            {
                vaultedFileName = string.Format("{0}{1}{2}",
                   vaultedFileName.Substring(0, dotPos),
                   strRev,
                   vaultedFileName.Substring(dotPos));
            }
            else
            {
                vaultedFileName = string.Format("{0}{1}", vaultedFileName, strRev);
            }
            // Uses the first folder the service returns for the file's master Id.
            return docSvc.GetFoldersByFileMasterId(vaultedFile.MasterId)[0].FullName + "/" + vaultedFileName;

        }
        #endregion

        #region --- Links ---
        /// <summary>
        /// složí odkaz na soubor pro plný klient
        /// </summary>
        /// <param name="docSvc"></param>
        /// <param name="vaultName"></param>
        /// <param name="doc"></param>
        /// <returns></returns>
        [Obsolete("use Link class instead")]
        public static string GetFileLinkForFullClient(DocumentService docSvc, string vaultName, File doc)
        {
            string docLink = string.Empty;
            try
            {
                string lookFor = "/AutodeskDM/Services/".ToLower();
                // The base address is cut from the service URL right after
                // "/AutodeskDM/Services/", matched case-insensitively, and keeps that trailing
                // slash.
                string baseAdrInclSlash = docSvc.Url.Substring(0, docSvc.Url.ToLower().IndexOf(lookFor) + lookFor.Length);

                Folder[] f = docSvc.GetFoldersByFileMasterId(doc.MasterId);
                // The folder path plus file name is URL-encoded because it is passed as the
                // ObjectId query value.
                string folderPath = HttpUtility.UrlEncode(string.Format("{0}/{1}", f[0].FullName, doc.Name));

                docLink = string.Format("{0}EntityDataCommandRequest.aspx?Vault={1}&ObjectId={2}&ObjectType=File&Command=Select", baseAdrInclSlash.ToString(), vaultName, folderPath);
            }
            catch (Exception ex)
            {
                // On any error the failure is logged and an empty string is returned instead of a
                // link.
                RaldeRio.MfgCommon.Logger.WriteLog(RaldeRio.MfgCommon.Filer.eFileLocation.LocalAppData, RaldeRio.MfgCommon.Logger.eLogLevel.LogFatal, "chyba sestavení odkazu do tlustého klienta Vault", ex);
            }
            return docLink;
        }

        /// <summary>
        /// složí odkaz na soubor pro Web klient t.j. pro online DWF náhled
        /// </summary>
        /// <param name="docSvc"></param>
        /// <param name="vaultName"></param>
        /// <param name="doc"></param>
        /// <returns></returns>
        [Obsolete("use Link class instead")]
        public static string GetFileLinkForWebClient(DocumentService docSvc, string vaultName, File doc)
        {
            string docLink = string.Empty;
            try
            {
                string lookFor = "/AutodeskDM/".ToLower();
                // The base is cut right after "/AutodeskDM/" so the web client page can be
                // appended.
                string baseAdrInclSlash = docSvc.Url.Substring(0, docSvc.Url.ToLower().IndexOf(lookFor) + lookFor.Length);
                // The DWF viewer page is addressed by the file's master Id, not by a version Id.
                docLink = string.Format("{0}webclient/Forms/DwfFileView.aspx?fileid={1}", baseAdrInclSlash.ToString(), doc.MasterId.ToString());
            }
            catch (Exception ex)
            {
                RaldeRio.MfgCommon.Logger.WriteLog(RaldeRio.MfgCommon.Filer.eFileLocation.LocalAppData, RaldeRio.MfgCommon.Logger.eLogLevel.LogFatal, "chyba sestavení odkazu do web klienta Vault", ex);
            }
            return docLink;
        }
        #endregion

        #region --- misc ---

        /// <summary>
        /// modelové soubory (ipt, iam), na kterých soubor závisí
        /// </summary>
        /// <param name="docSvc"></param>
        /// <param name="fileId"></param>
        /// <param name="childRecurse"></param>
        /// <param name="modelFiles"></param>
        public static void GetModelsFileIsDependentOn(DocumentService docSvc, long fileId, bool childRecurse, ref List<File> modelFiles)
        {
            // A null list is created here, so callers can pass null and still receive the
            // collected files through the ref parameter.
            if (modelFiles==null) modelFiles = new List<File>();
            // Requests no parent associations and child associations of every type for the one
            // file Id; childRecurse decides whether nested children are returned too.
            FileAssocArray[] asocArray = docSvc.GetRevisionFileAssociationsByIds(new long[] { fileId }
                    ,FileAssociationTypeEnum.None
                    , false
                    , FileAssociationTypeEnum.All
                    , childRecurse
                    , false
                    , false
                    , true);

            if (asocArray != null)
            {
                // Only one Id was requested, so only the first association array is read.
                FileAssocArray fa = asocArray.FirstOrDefault();
                foreach (FileAssoc f in fa.FileAssocs)
                {
                    // Children are sorted by extension; extensions other than the three listed are
                    // ignored.
                    switch (Path.GetExtension(f.CldFile.Name).ToLower())
                    {
                        case ".ipt":
                        case ".iam":
                            // Parts and assemblies are added once per master Id, so a model
                            // reached by several paths appears only once.
                            if (!(from df in modelFiles select df.MasterId).Contains(f.CldFile.MasterId))
                                modelFiles.Add(f.CldFile);
                            break;
                        case ".ipn":
                            // A presentation file is searched on its own only when the query was
                            // not recursive, since a recursive query already returns its children.
                            // For example, a drawing that references an .ipn which references an
                            // .iam yields that .iam.
                            if (childRecurse==false) GetModelsFileIsDependentOn(docSvc, f.CldFile.Id, childRecurse,ref modelFiles);
                            break;
                    }
                }
            }
        }
        #endregion

        #region image, color conversions, sql
        /// <summary>
        /// Obsolete with error set to true, so it cannot be called; it renders a thumbnail byte
        /// array to an image of the given size.
        /// </summary>
        [Obsolete("nahrazeno metodou Properties.GetThumbnail", true)]
        public static Image RenderThumbnailToImage(object propVal, int width, int height)
        {
            byte[] rawData = propVal as byte[];
            // Anything that is not a non-empty byte array yields null.
            if (null == rawData || 0 == rawData.Length)
                return null;

            Image tmpImage = null;
            using (MemoryStream tmpMemoryStream = new MemoryStream(rawData))
            {
                using (BinaryReader tmpReader = new BinaryReader(tmpMemoryStream))
                {
                    int metaHeaderSize = 3;
                    int placeableSize = 14;
                    int header = tmpReader.ReadInt32();
                    // The first 32-bit value decides the format: 3 or 14, the values named
                    // metaHeaderSize and placeableSize, means a metafile.
                    bool isPlaceable = header == metaHeaderSize || header == placeableSize;
                    try
                    {
                        if (isPlaceable)
                        {
                            // Skips four 16-bit values, eight bytes, so the metafile is read from
                            // the current stream position.
                            tmpReader.ReadInt16(); //placeable
                            tmpReader.ReadInt16(); //end placeable
                            tmpReader.ReadInt16(); //spacer
                            tmpReader.ReadInt16(); //end spacer
                            Metafile tmpMetafile = new Metafile(tmpReader.BaseStream);
                            tmpImage = tmpMetafile.GetThumbnailImage(width, height, new Image.GetThumbnailImageAbort(GetThumbnailImageAbort), System.IntPtr.Zero);
                        }
                        else
                        {
                            // Not a metafile: the stream is rewound because the first four bytes
                            // were already read, then loaded as an ordinary image.
                            tmpMemoryStream.Seek(0, SeekOrigin.Begin);
                            Image tmpImageBeforeScale = Image.FromStream(tmpMemoryStream, true, false);
                            tmpImage = tmpImageBeforeScale.GetThumbnailImage(width, height, new Image.GetThumbnailImageAbort(GetThumbnailImageAbort), System.IntPtr.Zero);
                        }
                    }
                    catch { }
                }
            }
            return tmpImage;
        }

        [Obsolete("nahrazeno stejnojmennou metodou ve třídě Properties")]
        private static bool GetThumbnailImageAbort()
        {
            // The thumbnail abort callback always returns false, so scaling is never aborted.
            return false;
        }

        #endregion


        #region add. functions

        /// <summary>
        /// unlock entity by direct sql query
        /// </summary>
        /// <param name="serverName">název sql serveru (bez AUTODESKVAULT)</param>
        /// <param name="sqlPort"></param>
        /// <param name="vaultName">jméno vaultu</param>
        /// <param name="entityID"></param>
        /// <param name="msg"></param>
        /// <returns>true=unlocked; false=not</returns>
        public static bool UnlockEntity(string serverName, int sqlPort, string vaultName, long entityID, out string msg)
        {
            // Unlocks an entity by deleting its rows from the Locks table of the vault database
            // over a direct SQL connection.
            bool isUnocked = false;
            msg = "N/A";
            IDbConnection conn = null;
            string step = "admin check";
            try
            {
                step = "get sql credentials";
                // Adds the instance suffix when missing, then the port after a comma; server "srv"
                // with port 1433 becomes "srv\AUTODESKVAULT,1433", and a port of 0 or less adds
                // nothing.
                if (!serverName.EndsWith("\\AUTODESKVAULT", StringComparison.InvariantCultureIgnoreCase)) serverName += "\\AUTODESKVAULT";
                if (sqlPort > 0) serverName += "," + sqlPort.ToString();
                string sqlAdm = "sa";
                string sqlAdmPwd = "<SQL_ADMIN_PASSWORD>";

                step = "get IDbConnection";
                conn = new SqlConnection(string.Format("Server={0}; Database={1}; User ID = {2}; Password = {3}", serverName, vaultName, sqlAdm, sqlAdmPwd));

                step = "open IDbConnection";
                conn.Open();

                IDbCommand cmd = conn.CreateCommand();
                // The entity Id is passed as a command parameter rather than joined into the SQL
                // text.
                cmd.CommandText = "DELETE FROM Locks WHERE EntityId=@entityId";
                IDbDataParameter entityParam = cmd.CreateParameter();
                entityParam.ParameterName = "@entityId";
                entityParam.Value = entityID;
                cmd.Parameters.Add(entityParam);
                step = "delete lock";
                int nRet = cmd.ExecuteNonQuery();
                // No deleted row means no lock existed; the message reads "unlock failed (lock not
                // found)" and the result is false.
                if (nRet < 1) { msg = "Neúspěsné odblokování (zámek nenalezen)"; return isUnocked; }
                // The message reads "the entity lock was removed".
                msg = "Uzamčení entity bylo odstraněno"; isUnocked = true;
            }
            catch (Exception e)
            {
                // The error message names the step that failed, followed by the exception text.
                msg = string.Format("Chyba ({0}):\r\n\r\n{1}", step, e.Message);
            }
            finally
            {
                // The connection is disposed on every path; any error during disposal is ignored.
                try
                {
                    conn.Dispose();
                }
                catch { }
            }
            return isUnocked;
        }

        /// <summary>zobrazí info podle aktuálního označení v Exploreru Vault</summary>
        /// <param name="e"></param>
        public static void ShowInternals(Autodesk.Connectivity.Explorer.Extensibility.CommandItemEventArgs e)
        {

            // Builds a tab-separated table of Ids for the current Explorer selection and shows it
            // in a message box; any error is shown as the full exception text.
            try
            {
                var sel = e.Context.CurrentSelectionSet;
                // Ids of all selected objects are collected and queried in one call.
                long[] vaultIdList = sel.Select(o => o.Id).ToArray();
                // The type of the first selected object decides how the whole selection is read;
                // an empty selection throws here and ends in the error box.
                var selType = e.Context.CurrentSelectionSet.FirstOrDefault().TypeId;
                string info = "";
                if (selType == Autodesk.Connectivity.Explorer.Extensibility.SelectionTypeId.File)
                {
                    info = "MId\tId\tFile.Name\r\n=================================";
                    // For a file selection the Ids are treated as master Ids, so the latest
                    // version of each file is listed.
                    File[] docs = e.Context.Application.Connection.WebServiceManager.DocumentService.GetLatestFilesByMasterIds(vaultIdList);
                    foreach (File doc in docs)
                    {
                        info += string.Format("\r\n{0}\t{1}\t{2}", doc.MasterId, doc.Id, doc.Name);
                    }
                }
                else if (selType == Autodesk.Connectivity.Explorer.Extensibility.SelectionTypeId.FileVersion)
                {
                    // Versions are sorted by Id descending, so the header shows the name and
                    // master Id of the highest Id.
                    File[] docs = e.Context.Application.Connection.WebServiceManager.DocumentService.GetFilesByIds(vaultIdList).OrderByDescending(id => id.Id).ToArray();
                    info = string.Format("File.Name = {0}\r\nFile.MasterId = {1}\r\n\r\n", docs[0].Name, docs[0].MasterId);
                    info += "Id\tVerNum\tVerName\r\n=================================";
                    foreach (File doc in docs)
                    {
                        info += string.Format("\r\n{0}\t{1}\t{2}", doc.Id, doc.VerNum, doc.VerName);
                    }
                }
                else if (selType == Autodesk.Connectivity.Explorer.Extensibility.SelectionTypeId.Item)
                {
                    info = "MId\tId\tLfStId\tItmNum\r\n=================================";
                    Item[] itms = e.Context.Application.Connection.WebServiceManager.ItemService.GetItemsByIds(vaultIdList);
                    foreach (Item itm in itms) info += string.Format("\r\n{0}\t{1}\t{2}\t{3}", itm.MasterId, itm.Id, itm.LfCycStateId, itm.ItemNum);
                }
                else if (selType == Autodesk.Connectivity.Explorer.Extensibility.SelectionTypeId.ChangeOrder)
                {
                    info = "Id\tNum\tStateId\r\n=================================";
                    ChangeOrder[] changeOrds = e.Context.Application.Connection.WebServiceManager.ChangeOrderService.GetChangeOrdersByIds(vaultIdList);
                    foreach (ChangeOrder co in changeOrds) info += string.Format("\r\n{0}\t{1}\t{2}", co.Id, co.Num, co.StateId);
                }
                else if (selType == Autodesk.Connectivity.Explorer.Extensibility.SelectionTypeId.Folder)
                {
                    Folder[] fld = e.Context.Application.Connection.WebServiceManager.DocumentService.GetFoldersByIds(vaultIdList);
                    // The parent Id shown is the first folder's parent.
                    info = string.Format("Parent folder Id={0}\r\n\r\n", fld.FirstOrDefault().ParId);
                    info += "Name\tId\r\n=================================";
                    foreach (Folder f in fld) info += string.Format("\r\n{0}\t{1}", f.Name, f.Id);
                }
                else
                {
                    // Other selection types just list each object's label, Id and type Id.
                    info = "Not implemented\r\n\r\nLabel\tId\tTypeId\r\n=================================";
                    foreach (var o in sel) info += string.Format("\r\n{0}\t{1}\t{2}", o.Label, o.Id, o.TypeId);
                }
                MessageBox.Show(info, "Show internals", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Show internals - Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// vrací cestu k vault itemu
        /// </summary>
        /// <param name="mItem">item</param>
        /// <param name="oItmSvc">item service</param>
        /// <returns>URL cesta k vault položce</returns>
        [Obsolete("use Link class instead")]
        public static string ComposeItemLinkForWebClient(ItemService oItmSvc, Item mItem)
        {

            // The service root is cut at the first "/" after "AutodeskDM", so it ends in
            // "AutodeskDM" without a slash before the page path is appended.
            int start = oItmSvc.Url.IndexOf("AutodeskDM");
            int end = oItmSvc.Url.IndexOf("/", start);
            string serviceRoot = oItmSvc.Url.Substring(0, end);
            // The item is addressed by its iteration Id, mItem.Id, not by its master Id.
            serviceRoot += "/webclient/ItemPreviewPage.aspx?iterationId=" + mItem.Id.ToString();

            return serviceRoot;
        }

        public static string GetErrorCodeString(Exception ex)
        {
            // Defaults to the exception message; only a SOAP fault with an
            // sl:sldetail/sl:errorcode element replaces it with that trimmed code.
            string retVal = ex.Message;
            try
            {
                SoapException soapEx = ex as SoapException;
                if (soapEx != null)
                {
                    // A missing element throws inside the try and is swallowed, so retVal keeps
                    // the plain message.
                    retVal = soapEx.Detail["sl:sldetail"]["sl:errorcode"].InnerText.Trim();
                }
            }
            catch { }
            return retVal;
        }

        public static string GetRestrictionCodesString(Exception ex)
        {
            SoapException soapEx = ex as SoapException;
            string retVal = "";

            //ktere kody maji vypisovat liste restrikci
            string[] itemRestrictionError = new[] { 
                "1092",
                "1387",
                "1633"
            };

            if (soapEx != null)
            {
                try
                {
                    string errorCode = soapEx.Detail["sl:sldetail"]["sl:errorcode"].InnerText.Trim();
                    if (itemRestrictionError.Contains(errorCode))
                    {
                        // Each sl:restriction child adds its sl:code attribute followed by "|".
                        // Codes A and B give " Restriction Codes:|A|B|".
                        XmlNodeList restrictions = soapEx.Detail["sl:sldetail"]["sl:restrictions"].ChildNodes;
                        foreach (XmlNode n in restrictions)
                        {
                            if (n.Name == "sl:restriction")
                            {
                                XmlElement e = n as XmlElement;
                                if (e != null)
                                    retVal = retVal + e.GetAttribute("sl:code") + "|";
                            }
                        }
                        // The prefix is added only when at least one code was found, so an empty
                        // result means no codes.
                        if (retVal.Length > 0)
                            retVal = " Restriction Codes:|" + retVal;
                    }
                }
                catch { }
            }
            return retVal;
        }
        #endregion


    }
}
