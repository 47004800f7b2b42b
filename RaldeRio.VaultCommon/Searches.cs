using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;

namespace RaldeRio.VaultCommon
{
    /// <summary>
    /// Look-ups over the vault's folders and files.
    /// </summary>
    public class Searches
    {
        /// <summary>
        /// Full paths of the folders holding a latest file of that name (matched ignoring case);
        /// returns how many there are.
        /// </summary>
        public static int GetFoldersContainingFile(Connection vltCn, string fileName, out List<string> folderPaths)
        {
            DocumentService docSvc = vltCn.WebServiceManager.DocumentService;
            Folder root = docSvc.GetFolderRoot();

            folderPaths = new List<string>();
            foreach (Folder folder in new[] { root }.Concat(docSvc.GetFoldersByParentId(root.Id, true)))
            {
                if (docSvc.GetLatestFilesByFolderId(folder.Id, true).Any(f => f.Name.Equals(fileName, StringComparison.OrdinalIgnoreCase)))
                    folderPaths.Add(folder.FullName);
            }
            return folderPaths.Count;
        }
    }
}
