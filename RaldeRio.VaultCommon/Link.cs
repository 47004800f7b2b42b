/*
 * Builds addresses that point at one Vault file or item: a Vault Explorer select command, web
 * client search, view and preview pages, and persistent links for the latest or a historic
 * version. Every address is derived from the web service URLs of the given connection. The
 * constructors record the object type, ids and vault name, then SetLinkData fills the strings that
 * depend on the server. TcLinkMaster and TcLinkVersion ask the server for a persistent id each
 * time they are read.
 */
using System;
using System.Linq;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using Autodesk.Connectivity.WebServices;
using System.Web;


namespace RaldeRio.VaultCommon
{
    public class Link
    {
        private string _VeLinkServer = "";
        private string _VeLinkVault = "";
        private string _VeLinkObjectType = "";
        private string _VeLinkObjectId = "";

        private string _WebLinkSearch = "";
        private string _WebLinkDwfFileView = "";
        private string _WebLinkObjectPreview = "";

        /// <summary>
        /// Stays -1 until a constructor sets it from the file or item.
        /// </summary>
        private long _ObjectMasterId = -1L;
        private long _EntId = -1L;

        private File _file = null;
        private Item _item = null;
        private Connection _vltCon = null;

        private string _admsBaseUrl = "";

        public Link(Connection vltCon, File file)
        {
            _vltCon = vltCon;

            _VeLinkVault = vltCon.Vault;
            _file = file;
            _VeLinkObjectType = "File";
            _ObjectMasterId = file.MasterId;
            _EntId = file.Id;

            SetLinkData();
        }

        /// <summary>
        /// Marked with error set to true, so any call to it fails to compile.
        /// </summary>
        [Obsolete("použij konstruktor bez VaultName", true)]
        public Link(Connection vltCon, string vltName, File file)
        {
            _vltCon = vltCon;

            _VeLinkVault = vltName;
            _file = file;
            _VeLinkObjectType = "File";
            _ObjectMasterId = file.MasterId;

            SetLinkData();
        }

        public Link(Connection vltCon, Item item)
        {
            _vltCon = vltCon;

            _VeLinkVault = vltCon.Vault;
            _item = item;
            _VeLinkObjectType = "Item";
            _ObjectMasterId = item.MasterId;
            _EntId = item.Id;

            SetLinkData();
        }

        [Obsolete("použij konstruktor bez VaultName", true)]
        public Link(Connection vltCon, string vltName, Item item)
        {
        }

        /// <summary>
        /// Fills the server, base URL and object-specific links; it must run after _file or _item
        /// and _vltCon are set.
        /// </summary>
        private void SetLinkData()
        {
            string[] tempstr = _vltCon.WebServiceManager.DocumentService.Url.Split('/');
            _VeLinkServer = tempstr[2];

            string admsUrlDelimiter = "/AutodeskDM/".ToLower(); // "/AutodeskDM"
            _admsBaseUrl = _vltCon.WebServiceManager.DocumentService.Url.Substring(0, _vltCon.WebServiceManager.DocumentService.Url.ToLower().IndexOf(admsUrlDelimiter) + admsUrlDelimiter.Length);

            if (_file != null)
            {
                // The object id is the full path of the first folder the file master is in, plus
                // the file name.
                _VeLinkObjectId = _vltCon.WebServiceManager.DocumentService.GetFoldersByFileMasterId(_file.MasterId)[0].FullName + "/" + _file.Name;
                _WebLinkSearch = _admsBaseUrl + "webclient/AdvancedSearchForm.aspx?SearchType=files&SearchText=" + HttpUtility.UrlEncode(_file.Name);
                _WebLinkDwfFileView = _admsBaseUrl + "webclient/Forms/DwfFileView.aspx?fileid=" + _file.Id.ToString();
                _WebLinkObjectPreview = _admsBaseUrl + "webclient/FilePreviewPage.aspx?iterationid=" + _file.Id.ToString();
                return;
            }

            // Items get no DWF view link, so WebLinkDwfFileView stays empty for them.
            if (_item != null)
            {
                _VeLinkObjectId = _item.ItemNum;
                _WebLinkSearch = _admsBaseUrl + "webclient/AdvancedSearchForm.aspx?SearchType=items&SearchText=" + HttpUtility.UrlEncode(_item.ItemNum);
                _WebLinkObjectPreview = _admsBaseUrl + "webclient/ItemPreviewPage.aspx?iterationid=" + _item.Id.ToString();
                return;
            }
        }

        /// <summary>
        /// Only the object id is URL-encoded, since a file's id is a folder path that contains
        /// slashes.
        /// </summary>
        public string VeLinkAsHttp
        {
            get { return String.Format("{0}Services/EntityDataCommandRequest.aspx?Vault={1}&ObjectId={2}&ObjectType={3}&Command=Select", _admsBaseUrl, _VeLinkVault, HttpUtility.UrlEncode(_VeLinkObjectId), _VeLinkObjectType); }
        }

        public string VeLinkServer
        {
            get { return _VeLinkServer; }
        }

        public string VeLinkVault
        {
            get { return _VeLinkVault; }
        }

        public string VeLinkObjectType
        {
            get { return _VeLinkObjectType; }
        }

        public string VeLinkObjectID
        {
            get { return _VeLinkObjectId; }
        }

        public long ObjectMasterId
        {
            get { return _ObjectMasterId; }
        }

        public string WebLinkDwfFileView
        {
            get { return _WebLinkDwfFileView; }
        }

        public string WebLinkObjectPreview
        {
            get { return _WebLinkObjectPreview; }
        }

        public string WebLinkSearch
        {
            get { return _WebLinkSearch; }
        }

        public string TcLinkMaster
        {
            get
            {
                return GetPermLink(this._EntId, EntPersistOpt.Latest);
            }
        }

        public string TcLinkVersion
        {
            get
            {
                return GetPermLink(this._EntId, EntPersistOpt.History);
            }
        }

        /// <summary>
        /// Asks the server for the persistent id of the entity, with the type in upper case, such
        /// as "FILE". Trailing '=' padding is trimmed, and the format then adds an "m" before the
        /// id and one "=" after it. The host fills both the authority and the first path segment.
        /// </summary>
        private string GetPermLink(long entityId, EntPersistOpt linkType)
        {
            string permLink = this._vltCon.WebServiceManager.KnowledgeVaultService.GetPersistentIds(this._VeLinkObjectType.ToUpper(), new long[] { entityId }, linkType).FirstOrDefault();
            permLink = permLink.TrimEnd(new char[] { '=' });

            Uri uri = new Uri(this._vltCon.WebServiceManager.InformationService.Url);
            return String.Format("{0}://{1}/AutodeskTC/{1}/{2}#/Entity/Details?id=m{3}=&itemtype={4}", uri.Scheme, uri.Host, this._vltCon.Vault, permLink, this._VeLinkObjectType);
        }
    }
}
