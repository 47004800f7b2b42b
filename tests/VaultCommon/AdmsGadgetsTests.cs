/*
 * Tests the AdmsGadgets helpers for users and groups, product restrictions, folders, file upload
 * and download, links, dependency walking, the ShowInternals command and SOAP fault details. Each
 * test seeds the vault through V or Vlt, signs in with Vlt.SignIn, calls a helper and then reads
 * the vault back to see what changed. When a helper opens dialogs, it runs inside TestUi.Answer,
 * and the callback clicks the button that selects the branch under test. Most failures come back
 * as an error string that starts with the stage that failed, and the tests compare those strings
 * exactly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Windows.Forms;
using System.Xml;
using System.Web.Services.Protocols;
using Autodesk.Connectivity.Explorer.Extensibility;
using Autodesk.Connectivity.WebServices;
using Autodesk.Connectivity.WebServices.ItemSvc;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using RaldeRio.VaultCommon;
using Xunit;
using File = Autodesk.Connectivity.WebServices.File;

namespace Tests.VaultCommon
{
    public class AdmsGadgetsTests : VaultTest
    {
        [Fact]
        public void Users_NameAdminAndGroupMembership()
        {
            User jan = V.AddUser("jan", "pw");
            V.AddGroup("Designers", jan);
            // Signing in without a user name gives the administrator connection, as the
            // UserIsAdministrator checks confirm.
            Connection admin = Vlt.SignIn(Srv), cnJan = Vlt.SignIn(Srv, "jan", "pw");

            Assert.Equal("jan", AdmsGadgets.GetUserNameByUserId(admin, jan.Id));
            // An id that no user has gives N/A instead of an error.
            Assert.Equal("N/A", AdmsGadgets.GetUserNameByUserId(admin, 999));
            Assert.True(AdmsGadgets.UserIsAdministrator(admin));
            Assert.False(AdmsGadgets.UserIsAdministrator(cnJan));
            Assert.True(AdmsGadgets.UserIsMemberOfGroup(cnJan, "Designers"));
            // Group membership belongs to the connection's user, so the administrator is not in
            // Designers.
            Assert.False(AdmsGadgets.UserIsMemberOfGroup(admin, "Designers"));
            Assert.False(AdmsGadgets.UserIsMemberOfGroup(cnJan, "Nobody"));
        }

        [Fact]
        public void ProductRestrictions_HardOptionalWarning()
        {
            var none = new ProductRestric[0];
            // The info strings below show how the parameters are read: FILE25 is reported with its
            // file name, and FILE35 with the file name and the locking user from the third entry.
            var r25 = new ProductRestric { Code = ProductRestricCode.SECURITY0_FILE25, ParamArray = new[] { "a.ipt", "b" } };
            var r35 = new ProductRestric { Code = ProductRestricCode.SECURITY0_FILE35, ParamArray = new[] { "c.ipt", "x", "jan" } };
            Item[] optItems = { new Item { Id = 5 } };
            var editable = new List<Item>(); var updated = new List<Item>(); string info = "";

            // The three arrays after the lists are the hard, warning and optional restrictions;
            // any entry in the hard array makes the result HardRestrictions, and info gets the
            // file name, code and parameters.
            Assert.Equal(AdmsGadgets.ProductRestrict.HardRestrictions,
                AdmsGadgets.HardProductRestrictionFound(ref editable, ref updated, new[] { r25 }, none, new[] { r35 }, optItems, ref info));
            Assert.Equal("a.ipt: SECURITY0_FILE25 a.ipt b  | ", info);
            Assert.Empty(editable);

            // A FILE35 lock by another user in the optional array also counts as hard; the
            // optional items are still added to editable.
            Assert.Equal(AdmsGadgets.ProductRestrict.HardRestrictions,
                AdmsGadgets.HardProductRestrictionFound(ref editable, ref updated, none, none, new[] { r35 }, optItems, ref info));
            // info holds only this call's text, so it is replaced on each call rather than
            // appended to.
            Assert.Equal("c.ipt: uzamčeno uživatelemjan; ", info);
            Assert.Single(editable);

            // A restriction found only in the warning array gives WarningRestrictions and adds the
            // optional items to updated.
            Assert.Equal(AdmsGadgets.ProductRestrict.WarningRestrictions,
                AdmsGadgets.HardProductRestrictionFound(ref editable, ref updated, none, new[] { r25 }, none, optItems, ref info));
            Assert.Single(updated);
            Assert.Equal(AdmsGadgets.ProductRestrict.NoRestriction,
                AdmsGadgets.HardProductRestrictionFound(ref editable, ref updated, none, none, none, optItems, ref info));
        }

        [Fact]
        public void LifeCycleDefsDictionary_ById()
        {
            V.ItemLifeCycleDefs.Add(new FixedLfCycDef { Id = 3, DispName = "Released" });
            // The dictionary is keyed by the lifecycle definition's Id.
            Assert.Equal("Released", AdmsGadgets.GetLifeCycleDefsDictionary(Vlt.SignIn(Srv).WebServiceManager.ItemService)[3].DispName);
        }

        [Fact]
        public void FolderAvailable_CreatesMissingLevels_FolderExists()
        {
            var docSvc = Vlt.SignIn(Srv).WebServiceManager.DocumentService;
            long a = V.AddFolders("$/A").Id;

            // Only $/A exists, so B and then C are created, each under the previous folder, and
            // the id of the deepest one is returned.
            long c = AdmsGadgets.FolderAvailable(docSvc, "$/A/B/C");
            Assert.True(AdmsGadgets.FolderExists(docSvc, "$/A/B/C", out Folder folder));
            Assert.Equal(c, folder.Id);
            Assert.Equal(a, V.Folders.Single(f => f.FullName == "$/A/B").ParId);
            // A trailing slash finds the same folder instead of creating another one.
            Assert.Equal(c, AdmsGadgets.FolderAvailable(docSvc, "$/A/B/C/"));
            Assert.False(AdmsGadgets.FolderExists(docSvc, "$/X", out folder));
            // When the folder is not found, the out folder is set to null.
            Assert.Null(folder);
        }

        private bool Upload(Connection cn, string src, ref string target, bool interact, out string err)
        {
            // err must be assigned before the call because it is passed by ref; the remaining
            // arguments are fixed because these tests don't vary them.
            err = "";
            return AdmsGadgets.FileUploadedIntoAdmsFolder(cn, src, ref target, null, DateTime.MinValue, null, FileClassification.None, interact, ref err);
        }

        [Fact]
        public void Upload_NewFileThenNewVersion()
        {
            Connection cn = Vlt.SignIn(Srv);
            V.AddFolders("$/Proj");
            string src = Path.Combine(Vlt.TempDir(), "a.txt");
            System.IO.File.WriteAllText(src, "one");
            string target = "$/Proj";

            Assert.True(Upload(cn, src, ref target, false, out string err), err);
            File v1 = V.LatestFiles.Single();
            Assert.Equal(new object[] { "a.txt", 1, "one" }, new object[] { v1.Name, v1.VerNum, Vlt.Content(V, v1) });

            System.IO.File.WriteAllText(src, "two");
            // Same name in the same folder adds version 2 under the same master id and leaves no
            // checkout behind.
            Assert.True(Upload(cn, src, ref target, false, out err), err);
            File v2 = V.LatestFiles.Single();
            Assert.Equal(new object[] { v1.MasterId, 2, "two" }, new object[] { v2.MasterId, v2.VerNum, Vlt.Content(V, v2) });
            Assert.Empty(V.CheckedOutBy);

            // Once another user holds the checkout, the new version is refused at the checkout
            // stage named in the error.
            V.CheckedOutBy[v2.MasterId] = V.AddUser("jan", "").Id;
            Assert.False(Upload(cn, src, ref target, false, out err));
            Assert.Equal("upload file (checkout the old version): a.txt file checkedout by another user", err);

            // Source and target are checked as separate stages, and each error starts with its own
            // stage.
            Assert.False(Upload(cn, src + ".none", ref target, false, out err));
            Assert.StartsWith("verify source file: file not found", err);
            target = "$/None";
            Assert.False(Upload(cn, src, ref target, false, out err));
            Assert.Equal("verify target folder: target folder does not exist: $/None", err);
        }

        [Fact]
        public void Upload_IntoAnotherFolder_UniqueNamesRequired()
        {
            Connection cn = Vlt.SignIn(Srv);
            Vlt.AddFile(V, "$/Proj", "a.txt", "old");
            V.AddFolders("$/Other");
            string src = Path.Combine(Vlt.TempDir(), "a.txt");
            System.IO.File.WriteAllText(src, "new");

            string target = "$/Other";
            // With unique names required and a.txt already in $/Proj, a non-interactive upload to
            // another folder fails and names the only folder it may go to.
            Assert.False(Upload(cn, src, ref target, false, out string err));
            Assert.Equal("verify target folder: file can be uploaded only into folder $/Proj", err);

            bool ok = false;
            // In interactive mode the helper asks first, and Cancel stops the upload with a
            // cancellation error.
            var shown = TestUi.Answer(f => Vlt.Click(f, "Cancel"), () => ok = Upload(cn, src, ref target, true, out err));
            Assert.False(ok);
            Assert.Equal("verify target folder: upload cancelled by the user", err);

            // OK accepts: exactly one dialog is shown, the file becomes a new version in $/Proj,
            // and target is rewritten through ref.
            shown = TestUi.Answer(f => Vlt.Click(f, "OK"), () => ok = Upload(cn, src, ref target, true, out err));
            Assert.True(ok, err);
            Assert.Contains("Unique file names required", Vlt.Text(Assert.Single(shown)));
            Assert.Equal("$/Proj", target);
            Assert.Equal("new", Vlt.Content(V, V.LatestFiles.Single()));
        }

        [Fact]
        public void Upload_IntoAnotherFolder_NamesNotUnique()
        {
            Connection cn = Vlt.SignIn(Srv);
            // Without the uniqueness rule, a.txt may exist in several folders.
            V.UniqueFileNameRequired = false;
            Vlt.AddFile(V, "$/Proj", "a.txt", "old");
            V.AddFolders("$/Other"); V.AddFolders("$/Third"); V.AddFolders("$/Fourth");
            string src = Path.Combine(Vlt.TempDir(), "a.txt");
            System.IO.File.WriteAllText(src, "new");

            string target = "$/Other";
            Assert.True(Upload(cn, src, ref target, false, out string err), err);
            Assert.Equal(new[] { "$/Other", "$/Proj" }, V.LatestFiles.Select(f => V.Folders.First(d => d.Id == f.FolderId).FullName).OrderBy(p => p));

            target = "$/Third";
            bool ok = false;
            // Interactive mode asks a Yes/No question; No keeps the chosen folder and adds a third
            // a.txt.
            TestUi.Answer(f => Vlt.Click(f, "No"), () => ok = Upload(cn, src, ref target, true, out err));
            Assert.True(ok, err);
            Assert.Equal(3, V.LatestFiles.Count());
            target = "$/Fourth";
            // Yes updates the existing file instead: target comes back as $/Proj and that file
            // gets version 2.
            TestUi.Answer(f => Vlt.Click(f, "Yes"), () => ok = Upload(cn, src, ref target, true, out err));
            Assert.True(ok, err);
            Assert.Equal("$/Proj", target);
            Assert.Equal(2, V.LatestFiles.Single(f => f.FolderId == V.Folders[1].Id).VerNum);
        }

        [Fact]
        public void Download_WithAndWithoutCheckout()
        {
            Connection cn = Vlt.SignIn(Srv);
            File f = Vlt.AddFile(V, "$/Proj", "d.txt", "content");
            string dir = Vlt.TempDir(), local = Path.Combine(dir, "sub", "d.txt");

            // The path overload downloads without checkout and creates the missing sub directory.
            Assert.True(AdmsGadgets.FileDownloadedToLocalDir(cn, "$/Proj/d.txt", false, Path.Combine(dir, "sub"), out string err), err);
            Assert.Equal("content", System.IO.File.ReadAllText(local));
            Assert.Empty(V.CheckedOutBy);

            // Making the local copy read-only checks that a download with checkout still replaces
            // it.
            System.IO.File.SetAttributes(local, FileAttributes.ReadOnly);
            // The File overload takes the full local path; with checkout true, the file is checked
            // out to the signed-in user.
            Assert.True(AdmsGadgets.FileDownloadedToLocalDir(cn, f, true, local, out err), err);
            Assert.Equal(cn.UserID, V.CheckedOutBy[f.MasterId]);
            // The last write time is taken from ModDate; comparing the ToString texts ignores
            // fractions of a second.
            Assert.Equal(f.ModDate.ToString(), System.IO.File.GetLastWriteTime(local).ToString());

            Assert.False(AdmsGadgets.FileDownloadedToLocalDir(cn, "$/Proj/none.txt", false, dir, out err));
            Assert.Equal("soubor nenalezen: $/Proj/none.txt", err);
            // When another user holds the checkout, the acquire step fails, and the message starts
            // with the method and the call that failed.
            V.CheckedOutBy[f.MasterId] = V.AddUser("jan", "").Id;
            Assert.False(AdmsGadgets.FileDownloadedToLocalDir(cn, f, true, local, out err));
            Assert.StartsWith("FileDownloadedToLocalDir/AcquireFiles", err);
        }

        [Fact]
        public void VaultFullFileName_AndObsoleteLinks()
        {
            Connection cn = Vlt.SignIn(Srv);
            File f = Vlt.AddFile(V, "$/Proj", "a b.idw");
            f.FileRev.Label = "C";
            var docSvc = cn.WebServiceManager.DocumentService;

            // The revision label goes in brackets before the extension; an explicit revision
            // replaces the label, and false leaves it out.
            Assert.Equal("$/Proj/a b[C].idw", AdmsGadgets.GetVaultFullFileName(docSvc, f, true, null));
            Assert.Equal("$/Proj/a b[7].idw", AdmsGadgets.GetVaultFullFileName(docSvc, f, true, "7"));
            Assert.Equal("$/Proj/a b.idw", AdmsGadgets.GetVaultFullFileName(docSvc, f, false, null));
#pragma warning disable CS0618
            // The full client link encodes the vault path with HttpUtility.UrlEncode.
            Assert.Equal($"http://{Srv.Name}/AutodeskDM/Services/EntityDataCommandRequest.aspx?Vault=Vault&ObjectId={HttpUtility.UrlEncode("$/Proj/a b.idw")}&ObjectType=File&Command=Select",
                AdmsGadgets.GetFileLinkForFullClient(docSvc, "Vault", f));
            // The web client file link uses MasterId, and the item link uses Item.Id as
            // iterationId.
            Assert.Equal($"http://{Srv.Name}/AutodeskDM/webclient/Forms/DwfFileView.aspx?fileid={f.MasterId}", AdmsGadgets.GetFileLinkForWebClient(docSvc, "Vault", f));
            Assert.Equal($"http://{Srv.Name}/AutodeskDM/webclient/ItemPreviewPage.aspx?iterationId=42",
                AdmsGadgets.ComposeItemLinkForWebClient(cn.WebServiceManager.ItemService, new Item { Id = 42 }));
#pragma warning restore CS0618
        }

        [Fact]
        public void ModelsFileIsDependentOn_FollowsPresentationsByHand()
        {
            File idw = Vlt.AddFile(V, "$/M", "a.idw"), ipn = Vlt.AddFile(V, "$/M", "a.ipn"), ipt = Vlt.AddFile(V, "$/M", "a.ipt"),
                iam = Vlt.AddFile(V, "$/M", "b.iam"), ipt2 = Vlt.AddFile(V, "$/M", "c.ipt");
            // The drawing references the presentation and a.ipt, the presentation references b.iam
            // and a.ipt again, and b.iam references c.ipt.
            V.FileChildren[idw.MasterId] = new List<long> { ipn.MasterId, ipt.MasterId };
            V.FileChildren[ipn.MasterId] = new List<long> { iam.MasterId, ipt.MasterId };
            V.FileChildren[iam.MasterId] = new List<long> { ipt2.MasterId };
            var docSvc = Vlt.SignIn(Srv).WebServiceManager.DocumentService;

            List<File> models = null;
            // Without recursion, the result holds the direct models plus those of the
            // presentation, but not the presentation itself; a.ipt is reached twice and appears
            // once.
            AdmsGadgets.GetModelsFileIsDependentOn(docSvc, idw.Id, false, ref models);
            Assert.Equal(new[] { "a.ipt", "b.iam" }, models.Select(m => m.Name).OrderBy(n => n));
            models = null;
            // With recursion, c.ipt is added through b.iam.
            AdmsGadgets.GetModelsFileIsDependentOn(docSvc, idw.Id, true, ref models);
            Assert.Equal(new[] { "a.ipt", "b.iam", "c.ipt" }, models.Select(m => m.Name).OrderBy(n => n));
        }

        /// <summary>
        /// Minimal ISelection used to build the command's current selection.
        /// </summary>
        private class Sel : ISelection { public long Id { get; set; } public string Label { get; set; } public SelectionTypeId TypeId { get; set; } }

        private string ShowInternals(Connection cn, params Sel[] selection)
        {
            string text = null;
            // The App from the ValteNo tests carries the connection and the selection into the
            // event arguments.
            var e = new CommandItemEventArgs(new Tests.ValteNo.App { Connection = cn, CurrentSelectionSet = selection });
            // Records the title and text of the form the command shows.
            TestUi.Answer(f => { text = f.Text + "\n" + Vlt.Text(f); return false; }, () => AdmsGadgets.ShowInternals(e));
            return text;
        }

        [Fact]
        public void ShowInternals_ListsSelection_ErrorBoxOnEmpty()
        {
            Connection cn = Vlt.SignIn(Srv);
            File f = Vlt.AddFile(V, "$/P", "s.ipt");
            Folder p = V.Folders.Single(x => x.Name == "P");

            // File lines give master id, version id and name separated by tabs, and folder lines
            // give name and id.
            Assert.Contains($"{f.MasterId}\t{f.Id}\ts.ipt", ShowInternals(cn, new Sel { Id = f.MasterId, TypeId = SelectionTypeId.File }));
            Assert.Contains($"{p.Name}\t{p.Id}", ShowInternals(cn, new Sel { Id = p.Id, TypeId = SelectionTypeId.Folder }));
            Assert.Contains("Not implemented", ShowInternals(cn, new Sel { Id = 1, Label = "x", TypeId = SelectionTypeId.Other }));
            // An empty selection brings up the error box, identified by its title.
            Assert.Contains("Show internals - Error", ShowInternals(cn));
        }

        [Fact]
        public void ErrorAndRestrictionCodes_FromSoapDetail()
        {
            var doc = new XmlDocument();
            // The error code is padded with spaces, and the restrictions element mixes restriction
            // entries with an unrelated element.
            doc.LoadXml("<detail xmlns:sl='urn:x'><sl:sldetail><sl:errorcode> 1387 </sl:errorcode><sl:restrictions>"
                + "<sl:restriction sl:code='A'/><sl:other/><sl:restriction sl:code='B'/></sl:restrictions></sl:sldetail></detail>");
            var ex = new SoapException("boom", SoapException.ServerFaultCode, "", doc.DocumentElement);

            Assert.Equal("1387", AdmsGadgets.GetErrorCodeString(ex));
            // Only restriction elements count, each code followed by |, and sl:other is skipped.
            Assert.Equal(" Restriction Codes:|A|B|", AdmsGadgets.GetRestrictionCodesString(ex));
            // For a non-SOAP exception, the error code string is the message and the restriction
            // string is empty.
            Assert.Equal("plain", AdmsGadgets.GetErrorCodeString(new Exception("plain")));
            Assert.Equal("", AdmsGadgets.GetRestrictionCodesString(new Exception("plain")));
        }

        [Fact]
        public void UnlockEntity_FailsWithoutSqlServer()
        {
            // a closed local port; the server name carries a short connect timeout into the connection string
            Assert.False(AdmsGadgets.UnlockEntity("localhost,1;Connect Timeout=1;Application Name=", 0, "Vault", 5, out string msg));
            // The failure is reported through msg with the failing step as a prefix; no exception
            // is thrown.
            Assert.StartsWith("Chyba (open IDbConnection)", msg);
        }
    }
}
