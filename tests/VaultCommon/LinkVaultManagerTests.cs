/*
 * Tests check how Link builds its URLs for files and items, and how VaultManager builds its lookup
 * maps for properties, categories and other definitions, and answers user and group queries. Every
 * test adds its data first and only then constructs the VaultManager it checks. The expected
 * values are built here from the same inputs, so each test spells out the exact format the
 * production code must produce.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using RaldeRio.VaultCommon;
using Xunit;

namespace Tests.VaultCommon
{
    public class LinkVaultManagerTests : VaultTest
    {
        /// <summary>
        /// Builds the id part of a web client link: the UTF-8 key is Base64-encoded and trailing
        /// '=' padding is stripped. The assertions then add a literal "=" after it.
        /// </summary>
        private static string Pid(string key) => Convert.ToBase64String(Encoding.UTF8.GetBytes(key)).TrimEnd('=');

        [Fact]
        public void Links_OfFileAndItem()
        {
            Connection cn = Vlt.SignIn(Srv);
            File v1 = Vlt.AddFile(V, "$/Docs", "My file.idw");
            // A second version of the same master. The check near the end of this block shows that
            // TcLinkMaster depends only on MasterId, while TcLinkVersion uses the version Id.
            File v2 = V.AddVersion(v1.MasterId, new byte[0], DateTime.Now);
            // tc ends in "id=m", so the encoded key is appended directly after it.
            string adms = $"http://{Srv.Name}/AutodeskDM/", tc = $"http://{Srv.Name}/AutodeskTC/{Srv.Name}/Vault#/Entity/Details?id=m";

            var link = new Link(cn, v1);
            Assert.Equal(Srv.Name, link.VeLinkServer);
            Assert.Equal("$/Docs/My file.idw", link.VeLinkObjectID);
            // The full path is URL-encoded, so the space and the "$/" prefix are escaped in the
            // expected query string.
            Assert.Equal($"{adms}Services/EntityDataCommandRequest.aspx?Vault=Vault&ObjectId={HttpUtility.UrlEncode("$/Docs/My file.idw")}&ObjectType=File&Command=Select", link.VeLinkAsHttp);
            Assert.Equal($"{adms}webclient/Forms/DwfFileView.aspx?fileid={v1.Id}", link.WebLinkDwfFileView);
            Assert.Equal($"{adms}webclient/AdvancedSearchForm.aspx?SearchType=files&SearchText={HttpUtility.UrlEncode("My file.idw")}", link.WebLinkSearch);
            Assert.Equal($"{tc}{Pid("FILE:Latest:" + v1.MasterId)}=&itemtype=File", link.TcLinkMaster);
            Assert.Equal($"{tc}{Pid("FILE:History:" + v1.Id)}=&itemtype=File", link.TcLinkVersion);
            Assert.Equal(link.TcLinkMaster, new Link(cn, v2).TcLinkMaster);

            var item = new Item { Id = V.NewId(), MasterId = V.NewId(), ItemNum = "100-2" };
            V.Items.Add(item);
            var itemLink = new Link(cn, item);
            // An item gets an empty WebLinkDwfFileView rather than a null or a file viewer URL.
            Assert.Equal(new[] { "100-2", "Item", "" }, new[] { itemLink.VeLinkObjectID, itemLink.VeLinkObjectType, itemLink.WebLinkDwfFileView });
            Assert.Equal($"{adms}webclient/ItemPreviewPage.aspx?iterationid={item.Id}", itemLink.WebLinkObjectPreview);
            Assert.Equal($"{tc}{Pid("ITEM:Latest:" + item.MasterId)}=&itemtype=Item", itemLink.TcLinkMaster);
            Assert.Equal($"{tc}{Pid("ITEM:History:" + item.Id)}=&itemtype=Item", itemLink.TcLinkVersion);
        }

        /// <summary>
        /// Wraps class ids in EntClassAssoc objects, the form that PropDef.EntClassAssocArray
        /// takes.
        /// </summary>
        private static EntClassAssoc[] For(params string[] classes) => classes.Select(c => new EntClassAssoc { EntClassId = c }).ToArray();

        [Fact]
        public void PropertyAndCategoryMaps()
        {
            // Ids 1 and 2 differ only in case, and both appear in PropDefsITEM, so that map keeps
            // case-distinct names apart. Id 4 has no class associations.
            V.PropDefs.AddRange(new[] {
                new PropDef { Id = 1, DispName = "Title", EntClassAssocArray = For("FILE", "ITEM", "CO", "CUSTENT") },
                new PropDef { Id = 2, DispName = "title", EntClassAssocArray = For("ITEM") },
                new PropDef { Id = 3, DispName = "Title (Folder)", EntClassAssocArray = For("FLDR") },
                new PropDef { Id = 7, DispName = "Title (Name)", EntClassAssocArray = For("FLDR") },
                new PropDef { Id = 4, DispName = "Loose" } });
            V.Cats.AddRange(new[] { new Cat { Id = 5, Name = "Part", EntClassIdArray = new[] { "ITEM" } }, new Cat { Id = 6, Name = "Drawing", EntClassIdArray = new[] { "FILE" } } });
            var vm = new VaultManager(Vlt.SignIn(Srv));

            Assert.Equal(new long[] { 1, 2 }, vm.PropDefsITEM.Values.Select(p => p.Id).OrderBy(i => i));
            Assert.Equal(1, vm.PropDefsFILE["Title"].Id);
            // Definitions linked to the "CO" class show up in PropDefsECO.
            Assert.Equal(1, vm.PropDefsECO["Title"].Id);
            Assert.Equal(1, vm.PropDefsCUSTENT["Title"].Id);
            // The folder map resolves "Title" to id 3, whose display name is "Title (Folder)", and
            // not to id 7 "Title (Name)".
            Assert.Equal(3, vm.PropDefsFOLDER["Title"].Id);
            Assert.Equal(6, vm.CategoriesFILE["Drawing"].Id);
            Assert.Equal("Part", vm.GetCatName(new Item { ItemTypId = 5 }));
            // Name lookups ignore case: "PART" finds category 5, and "title (folder)" below finds
            // definition 3.
            Assert.Equal(5, vm.GetCategoryByNameAndEntity("PART", Entity.ClassIds.ITEM).Id);
            // Category "Part" is linked only to ITEM, so asking for it under FILE throws.
            Assert.Throws<Exception>(() => vm.GetCategoryByNameAndEntity("Part", Entity.ClassIds.FILE));
            Assert.Equal(3, vm.GetPropDefByDispNameAndEntityType("title (folder)", Entity.ClassIds.FLDR).Id);
            // The FLDR lookup by exact display name fails here, even though the folder map above
            // resolves "Title".
            Assert.Throws<Exception>(() => vm.GetPropDefByDispNameAndEntityType("Title", Entity.ClassIds.FLDR));
            Assert.Equal(1, vm.GetPropDefsByDisplayNamesAndEntity(new[] { "Title" }, Entity.ClassIds.FILE).Single().Id);
            var ex = Assert.Throws<Exception>(() => vm.GetPropDefsByDisplayNamesAndEntity(new[] { "Title", "A", "B" }, Entity.ClassIds.FLDR));
            // The message lists every missing name, each in brackets and followed by "; ". "Title"
            // is included because FLDR has only the suffixed names.
            Assert.Equal("entita [FLDR] nemá definované vlastnosti: [Title]; [A]; [B]; ", ex.Message);
        }

        [Fact]
        public void DefinitionMaps_UnitsRevisionsLifeCyclesSchemesWorkflows()
        {
            V.UnitsOfMeasure.Add(new UnitOfMeasure { Id = 3, Abbr = "mm", UnitName = "Millimeter" });
            V.RevDefs.Add(new RevDef { Id = 1, DispName = "Standard" });
            V.LifeCycleDefs.Add(new LfCycDef { Id = 2, DispName = "Basic" });
            V.CustEntDefs.Add(new CustEntDef { Id = 8 });
            V.ItemNumSchms.Add(new NumSchm { SchmID = 4, Name = "On" });
            // Scheme "Off" has IsAct false and is left out, so AllItemNumSchms holds only "On".
            V.ItemNumSchms.Add(new NumSchm { SchmID = 5, Name = "Off", IsAct = false });
            V.Workflows.Add(new Workflow { Id = 6, IsAct = true });
            // Workflow 7 keeps the default IsAct and has no WorkflowInfo. Only workflow 6 reaches
            // EcoLcStatesAndActivities.
            V.Workflows.Add(new Workflow { Id = 7 });
            V.WorkflowInfos[6] = new WorkflowInfo { States = new[] { "Open" } };
            var vm = new VaultManager(Vlt.SignIn(Srv));

            // Unit lookups by abbreviation and by name ignore case. A failed lookup returns false
            // and sets the out value to null.
            Assert.True(vm.UomByUnitAbbreviationAvailable("MM", out UnitOfMeasure uom));
            Assert.Same(uom, vm.UomById(3));
            Assert.True(vm.UomByUnitNameAvailable("millimeter", out uom));
            Assert.False(vm.UomByUnitAbbreviationAvailable("m", out uom));
            Assert.Null(uom);
            Assert.Equal(1, vm.RevisionDefinitions["Standard"].Id);
            Assert.Equal(2, vm.LifeCycleDefinitions["Basic"].Id);
            Assert.Equal(8, vm.AllCustEntDefs.Single().Id);
            Assert.Equal("On", vm.AllItemNumSchms.Single().Name);
            Assert.Equal(new[] { "Open" }, vm.EcoLcStatesAndActivities.Single().Value.States);
            // Nothing is seeded for this setting, and true is expected.
            Assert.True(vm.UniqueFileNamesRequired);
        }

        [Fact]
        public void Users_AdminCurrentAndGroupMembership()
        {
            User jan = V.AddUser("jan", "pw");
            V.AddGroup("Designers", jan);
            V.AddGroup("Empty");
            VaultManager admin = new VaultManager(Vlt.SignIn(Srv)), vmJan = new VaultManager(Vlt.SignIn(Srv, "jan", "pw"));

            // With no argument, UserIsAdmin checks the signed-in user.
            Assert.True(admin.UserIsAdmin());
            Assert.False(admin.UserIsAdmin(jan.Id));
            Assert.Equal("jan", vmJan.CurrentUser.Name);
            // The two users are the default sign-in user and jan.
            Assert.Equal(2, admin.AllUsers.Count);
            Assert.True(vmJan.UserIsMemberOfGroup("Designers"));
            Assert.False(vmJan.UserIsMemberOfGroup("Empty"));
            Assert.False(admin.UserIsMemberOfGroup("Designers"));
            // An unknown group name returns false, but an unknown user id (999) throws.
            Assert.False(admin.UserIsMemberOfGroup("Nobody"));
            Assert.Throws<Exception>(() => admin.UserIsAdmin(999));
        }
    }
}
