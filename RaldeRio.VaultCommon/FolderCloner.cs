/*
 * Copies a Vault folder under a new parent and name, then recurses into its subfolders down to a
 * depth limit. Each target folder is created with the source's category, unless a folder already
 * exists at that path. At each level it can also copy the source's ACL, when enabled and the
 * connected user is an administrator. It can also copy folder properties: either the source's
 * non-system values or an explicit set from the caller. A depth counter shared by both recursive
 * overloads rises on entry and falls on exit, and errors are logged and returned as a message
 * rather than thrown.
 */
namespace RaldeRio.VaultCommon
{
    using Autodesk.Connectivity.WebServices;
    using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
    using RaldeRio.MfgCommon;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;

    public class FolderCloner
    {
        private bool _inclACL;
        /// <summary>
        /// Number of levels below the starting folder to copy; the top call runs at depth 0 and
        /// recurses only while this value exceeds the current depth, so 1 copies the folder plus
        /// its direct children.
        /// </summary>
        private int _cloneToDepth;
        /// <summary>
        /// Starts at -1 so the first increment in CopyFolder puts the starting folder at depth 0;
        /// it is never reset and relies on every call's matching decrement to return to -1.
        /// </summary>
        private int _currentDepth;
        private Connection _vltCn;
        /// <summary>
        /// Filled on first use by VaultAllFolderPropDefs and reused for every later folder.
        /// </summary>
        private PropDef[] _vaultAllPropDefsFLDR;

        public FolderCloner(Connection vltCn, bool inclACL, int cloneToDepth)
        {
            this._vltCn = vltCn;
            this._inclACL = inclACL;
            // Zero or a negative value means no explicit limit and falls back to 99 levels.
            this._cloneToDepth = (cloneToDepth > 0) ? cloneToDepth : 99;
            this._currentDepth = -1;
        }

        public FolderCloner(Connection vltCn, bool inclACL, bool inclSubfolders)
        {
            this._vltCn = vltCn;
            this._inclACL = inclACL;
            // False gives 1, which by the depth check still copies the source's immediate
            // subfolders but nothing below them.
            this._cloneToDepth = inclSubfolders ? 99 : 1;
            this._currentDepth = -1;
        }

        public bool CopyFolder(Folder sourceFolder, Folder parentFolder, string newFolderName, out string errMsg)
        {
            // This overload always copies the source folder's own property values.
            return this.CopyFolder(sourceFolder, parentFolder, newFolderName, true, out errMsg);
        }

        public bool CopyFolder(Folder sourceFolder, Folder parentFolder, string newFolderName, bool includeProperties, out string errMsg)
        {
            bool copied = false;
            errMsg = "";
            this._currentDepth++;
            try
            {
                Folder folder;
                // An existing folder at the target path is reused, so a repeated copy merges into
                // it and still has its ACL and properties overwritten.
                if (!AdmsGadgets.FolderExists(this._vltCn.WebServiceManager.DocumentService, $"{parentFolder.FullName}/{newFolderName}", out folder))
                {
                    folder = this._vltCn.WebServiceManager.DocumentServiceExtensions.AddFolderWithCategory(newFolderName, parentFolder.Id, parentFolder.IsLib, sourceFolder.Cat.CatId);
                }
                // ACL copying needs administrator rights; for other users it is skipped without
                // error and the rest of the copy continues.
                if (this._inclACL && AdmsGadgets.UserIsAdministrator(this._vltCn))
                {
                    ACL acl = this._vltCn.WebServiceManager.SecurityService.GetACLsByEntityIds(new long[] { sourceFolder.Id })[0];
                    if (acl != null)
                    {
                        // ReplacePermissions makes the target's entries match the source's rather
                        // than adding to what the target already had.
                        this._vltCn.WebServiceManager.SecurityService.UpdateACL(folder.Id, acl.ACEArray, PrpgType.ReplacePermissions);
                    }
                }
                if (includeProperties)
                {
                    List<long> propDefIds = new List<long>();
                    List<object> propVals = new List<object>();
                    foreach (PropInst propInst in this._vltCn.WebServiceManager.PropertyService.GetPropertiesByEntityIds(Entity.ClassIds.FLDR.ToString(), new long[] { sourceFolder.Id }))
                    {
                        // Definitions come from the cached list so each property lookup avoids
                        // another server call; system-managed properties are then skipped and only
                        // user-defined values are carried over.
                        PropDef def = this.VaultAllFolderPropDefs.FirstOrDefault(pd => pd.Id == propInst.PropDefId);
                        if (def.IsSys)
                        {
                            continue;
                        }
                        propDefIds.Add(propInst.PropDefId);
                        propVals.Add(propInst.Val);
                    }
                    // All collected values are written in one call; if every property was a system
                    // one, the arrays are empty.
                    this._vltCn.WebServiceManager.DocumentServiceExtensions.UpdateFolderProperties(new long[] { folder.Id }, propDefIds.ToArray(), propVals.ToArray());
                }
                // Set before recursing, so a subfolder failure never turns this level's result
                // into false.
                copied = true;
                if (this._cloneToDepth > this._currentDepth)
                {
                    foreach (Folder subFolder in this._vltCn.WebServiceManager.DocumentService.GetFoldersByParentId(sourceFolder.Id, false))
                    {
                        // The first failing subfolder stops its siblings and passes its error
                        // message up; copied is already true, so this level still reports success.
                        if (!this.CopyFolder(subFolder, folder, subFolder.Name, includeProperties, out errMsg))
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.WriteLog(Filer.eFileLocation.app_NotSpecified, Logger.eLogLevel.eError, "CopyFolder", exception);
                errMsg = exception.Message;
            }
            // Runs after the catch too, keeping the shared depth counter balanced when a step
            // throws.
            this._currentDepth--;
            return copied;
        }

        /// <summary>
        /// The given ids and values apply to the top folder only; subfolders are recursed with null
        /// arrays, so they receive category and ACL but no properties.
        /// </summary>
        public bool CopyFolder(Folder sourceFolder, Folder parentFolder, string newFolderName, long[] propDefIds, object[] propVals, out string errMsg)
        {
            bool copied = false;
            errMsg = "";
            this._currentDepth++;
            try
            {
                Folder folder;
                if (!AdmsGadgets.FolderExists(this._vltCn.WebServiceManager.DocumentService, $"{parentFolder.FullName}/{newFolderName}", out folder))
                {
                    folder = this._vltCn.WebServiceManager.DocumentServiceExtensions.AddFolderWithCategory(newFolderName, parentFolder.Id, parentFolder.IsLib, sourceFolder.Cat.CatId);
                }
                if (this._inclACL && AdmsGadgets.UserIsAdministrator(this._vltCn))
                {
                    ACL acl = this._vltCn.WebServiceManager.SecurityService.GetACLsByEntityIds(new long[] { sourceFolder.Id })[0];
                    if (acl != null)
                    {
                        this._vltCn.WebServiceManager.SecurityService.UpdateACL(folder.Id, acl.ACEArray, PrpgType.ReplacePermissions);
                    }
                }
                if ((propDefIds != null) && (propDefIds.Length > 0))
                {
                    // A length mismatch throws here, and the catch turns it into a false result
                    // with its message, after the target folder may already have been created.
                    if (propDefIds.Length != propVals.Length)
                    {
                        throw new Exception("neodpovídající delky polí propDefIds a propVals");
                    }
                    this._vltCn.WebServiceManager.DocumentServiceExtensions.UpdateFolderProperties(new long[] { folder.Id }, propDefIds, propVals);
                }
                copied = true;
                if (this._cloneToDepth > this._currentDepth)
                {
                    foreach (Folder subFolder in this._vltCn.WebServiceManager.DocumentService.GetFoldersByParentId(sourceFolder.Id, false))
                    {
                        if (!this.CopyFolder(subFolder, folder, subFolder.Name, null, null, out errMsg))
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.WriteLog(Filer.eFileLocation.app_NotSpecified, Logger.eLogLevel.eError, "CopyFolder", exception);
                errMsg = exception.Message;
            }
            this._currentDepth--;
            return copied;
        }

        /// <summary>
        /// Fetches all folder property definitions once and caches them; a null or empty cached
        /// result causes a fresh fetch on the next access.
        /// </summary>
        private PropDef[] VaultAllFolderPropDefs
        {
            get
            {
                if ((this._vaultAllPropDefsFLDR == null) || (this._vaultAllPropDefsFLDR.Count() == 0))
                {
                    this._vaultAllPropDefsFLDR = this._vltCn.WebServiceManager.PropertyService.GetPropertyDefinitionsByEntityClassId(Entity.ClassIds.FLDR.ToString());
                }
                return this._vaultAllPropDefsFLDR;
            }
        }
    }
}
