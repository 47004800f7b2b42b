/*
 * Console walk-through of the RaldeRio.VaultCommon helpers. It seeds the vault server through
 * VaultServer with folders, a file and users, signs in through the SDK connection, then calls
 * AdmsGadgets, Link and Jobber in turn and prints each result. The seeding has to come first,
 * because the sign-in, folder lookup and upload all run against that server state.
 */
using System;
using System.IO;
using System.Text;
using Autodesk.Connectivity.WebServices;
using Autodesk.Connectivity.WebServicesTools;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using RaldeRio.VaultCommon;
using File = Autodesk.Connectivity.WebServices.File;
using VaultSdk.StandIn;

// RaldeRio.VaultCommon's example: fills a stand-in vault server in code, signs in and uses the library.
internal static class Program
{
    private static void Main()
    {
        // the server: a folder tree, a file, a second user, and the user that queues jobs
        VaultState vault = VaultServer.Get("demo-server")["Vault"];
        Folder drawings = vault.AddFolders("$/Projects/Pump/Drawings");
        vault.AddFile(drawings.Id, "pump.idw", Encoding.UTF8.GetBytes("drawing v1"), DateTime.Now);
        vault.AddUser("jan", "secret");
        vault.AddUser("JobUser", "JobUser");

        var cn = new Connection(new WebServiceManager(new UserPasswordCredentials("demo-server", "Vault", "Administrator", "")));
        Console.WriteLine("signed in as {0} (administrator: {1})", new VaultManager(cn).CurrentUser.Name, AdmsGadgets.UserIsAdministrator(cn));

        long modelsId = AdmsGadgets.FolderAvailable(cn.WebServiceManager.DocumentService, "$/Projects/Pump/Models");
        Console.WriteLine("FolderAvailable $/Projects/Pump/Models -> folder id {0}", modelsId);

        string local = Path.Combine(Path.GetTempPath(), "pump.idw");
        // The content differs from the seeded "drawing v1", so the upload has a newer version to
        // store.
        System.IO.File.WriteAllText(local, "drawing v2");
        // target goes in by ref, so the upload may rewrite it; the lookup below uses whatever it
        // holds afterwards.
        string target = "$/Projects/Pump/Drawings", err = "";
        bool uploaded = AdmsGadgets.FileUploadedIntoAdmsFolder(cn, local, ref target, null, DateTime.MinValue, "new version", FileClassification.None, false, ref err);
        File pump = cn.WebServiceManager.DocumentService.FindLatestFilesByPaths(new[] { target + "/pump.idw" })[0];
        Console.WriteLine("FileUploadedIntoAdmsFolder -> {0} {1}; {2} is now version {3}", uploaded, err, target + "/pump.idw", pump.VerNum);
        // The temporary local copy is removed once it has been uploaded.
        System.IO.File.Delete(local);

        var link = new Link(cn, pump);
        Console.WriteLine("Link.VeLinkAsHttp:         " + link.VeLinkAsHttp);
        Console.WriteLine("Link.WebLinkObjectPreview: " + link.WebLinkObjectPreview);
        Console.WriteLine("Link.TcLinkMaster:         " + link.TcLinkMaster);
        Console.WriteLine("Link.TcLinkVersion:        " + link.TcLinkVersion);

        bool queued = Jobber.CreateInitiateJobs("demo-server", out string jobLog);
        Console.WriteLine("Jobber.CreateInitiateJobs -> {0}: {1}", queued, jobLog);
        // The same call is repeated; the printed Jobs.Count shows how many jobs the queue holds
        // after both calls.
        queued = Jobber.CreateInitiateJobs("demo-server", out jobLog);
        Console.WriteLine("again -> {0}: {1} (already queued: {2} job in the queue)", queued, jobLog, vault.Jobs.Count);
    }
}
