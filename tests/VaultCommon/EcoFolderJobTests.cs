/*
 * Tests the change order, folder copy and job helpers. EcoMaster must create a change order, find
 * it again and refuse it once it is locked. FolderCloner copies a folder tree with its category,
 * non-system properties and ACL, either to a limited depth or with property values given for the
 * top folder. Jobber and JobParams queue jobs, skip duplicates, report a disabled queue, create
 * the initiate job in every vault of a server and validate job parameters. Most failures return
 * false with a message naming the stage, while parameter errors and an unknown sign-in user throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Connectivity.WebServices;
using Autodesk.DataManagement.Client.Framework.Vault.Currency.Connections;
using RaldeRio.VaultCommon;
using VaultSdk.StandIn;
using Xunit;

namespace Tests.VaultCommon
{
    public class EcoFolderJobTests : VaultTest
    {
        [Fact]
        public void EditableEco_CreatedFoundLocked()
        {
            var eco = new EcoMaster(new VaultManager(Vlt.SignIn(Srv)));
            // Without a default workflow, the new change order cannot be created, and the message
            // names the creation stage.
            Assert.False(eco.EditableEcoAvailable("ECO-1", out ChangeOrder co, out bool created, out string msg));
            Assert.StartsWith("EditableEcoAvailable, (stage: vytvoření nového ECO)", msg);

            // A default, active workflow with a default routing is enough for creation.
            var wf = new Workflow { Id = V.NewId(), IsDflt = true, IsAct = true };
            V.Workflows.Add(wf);
            V.Routings.Add(new Routing { Id = V.NewId(), WorkflowId = wf.Id, IsDflt = true });

            Assert.True(eco.EditableEcoAvailable("ECO-1", out co, out created, out msg), msg);
            Assert.True(created);
            Assert.Equal("ECO-1", co.Num);
            Assert.True(eco.EcoExists("ECO-1"));
            // The second call finds the existing ECO-1, so created is false.
            Assert.True(eco.EditableEcoAvailable("ECO-1", out co, out created, out msg), msg);
            Assert.False(created);

            // A locked change order cannot be reserved for editing.
            V.ChangeOrders.Single().Locked = true;
            Assert.False(eco.EditableEcoAvailable("ECO-1", out co, out created, out msg));
            Assert.Equal("EditableEcoAvailable, (stage: rezervace ECO [ECO-1] pro editaci I): ECO [ECO-1] uzamčen/nelze rezervovat", msg);
        }

        [Fact]
        public void CopyFolder_ToDepth_WithPropertiesCategoryAndAclForAdmin()
        {
            V.AddUser("jan", "pw");
            // Title is a folder property and gets copied; Created is a system property and is left
            // out.
            PropDef title = new PropDef { Id = V.NewId(), DispName = "Title", EntClassAssocArray = new[] { new EntClassAssoc { EntClassId = "FLDR" } } },
                sys = new PropDef { Id = V.NewId(), DispName = "Created", IsSys = true, EntClassAssocArray = title.EntClassAssocArray };
            V.PropDefs.AddRange(new[] { title, sys });
            Folder src = V.AddFolders("$/Src"), dst = V.AddFolders("$/Dst");
            V.AddFolders("$/Src/A/A1"); V.AddFolders("$/Src/B");
            src.Cat.CatId = 7;
            V.PropValues.Add(new PropInst { EntityId = src.Id, PropDefId = title.Id, Val = "T" });
            V.PropValues.Add(new PropInst { EntityId = src.Id, PropDefId = sys.Id, Val = "S" });
            V.ACLs[src.Id] = new ACL { ACEArray = new[] { new ACE { UserGrpId = 1, PermisIds = new long[] { 1 } } } };
            Func<string, Folder> at = path => V.Folders.SingleOrDefault(f => f.FullName == path);

            // Depth 1 copies the direct children A and B, but not A1.
            Assert.True(new FolderCloner(Vlt.SignIn(Srv), true, 1).CopyFolder(src, dst, "Copy", out string err), err);
            Folder copy = at("$/Dst/Copy");
            Assert.NotNull(at("$/Dst/Copy/A"));
            Assert.NotNull(at("$/Dst/Copy/B"));
            Assert.Null(at("$/Dst/Copy/A/A1"));
            Assert.Equal(7, copy.Cat.CatId);
            Assert.Equal(new object[] { "T" }, V.PropValues.Where(p => p.EntityId == copy.Id).Select(p => p.Val));
            // The copy's ACL uses the very same ACE array instance as the source.
            Assert.Same(V.ACLs[src.Id].ACEArray, V.ACLs[copy.Id].ACEArray);

            // This overload with true copies every level; under jan, who is not an administrator,
            // no ACL is written for the copy.
            Assert.True(new FolderCloner(Vlt.SignIn(Srv, "jan", "pw"), true, true).CopyFolder(src, dst, "Jan", out err), err);
            Assert.NotNull(at("$/Dst/Jan/A/A1"));
            Assert.False(V.ACLs.ContainsKey(at("$/Dst/Jan").Id));
        }

        [Fact]
        public void CopyFolder_GivenPropertiesOnTopOnly_LengthMismatchFails()
        {
            long pd = V.NewId();
            Folder src = V.AddFolders("$/Src"), dst = V.AddFolders("$/Dst");
            V.AddFolders("$/Src/A");
            var cloner = new FolderCloner(Vlt.SignIn(Srv), false, 0);

            // The given values go only onto the top copy; the subfolder A is copied without them.
            Assert.True(cloner.CopyFolder(src, dst, "Copy", new[] { pd }, new object[] { "X" }, out string err), err);
            Assert.Equal("X", V.PropValues.Single().Val);
            Assert.Equal("$/Dst/Copy", V.Folders.Single(f => f.Id == V.PropValues.Single().EntityId).FullName);
            Assert.Contains(V.Folders, f => f.FullName == "$/Dst/Copy/A");

            // Property ids and values of different lengths fail with a length message.
            Assert.False(cloner.CopyFolder(src, dst, "Copy2", new[] { pd }, new object[0], out err));
            Assert.Equal("neodpovídající delky polí propDefIds a propVals", err);
        }

        [Fact]
        public void CreateJob_QueuedDuplicate237Disabled240()
        {
            var jobSvc = Vlt.SignIn(Srv).WebServiceManager.JobService;
            var parms = new JobParams("FileId", "12");

            Assert.True(Jobber.CreateJob(jobSvc, Jobber.JobNameInvIdwPDF, parms.ToArray(), 0, "pdf", out string msg), msg);
            // A requested priority of 0 is stored as 1.
            Assert.Equal(1, V.Jobs.Single().Priority);
            // The same job type with the same parameters already queued returns true with a
            // message and queues nothing new.
            Assert.True(Jobber.CreateJob(jobSvc, Jobber.JobNameInvIdwPDF, parms.ToArray(), 5, "pdf", out msg));
            Assert.Equal("Job [pdf] je již ve frontě - zkontrolujte stav zpracování", msg);
            Assert.Single(V.Jobs);

            V.JobQueueEnabled = false;
            // A disabled queue gives false and JobQueueDisabled, even for parameters not queued
            // before.
            Assert.False(Jobber.CreateJob(jobSvc, Jobber.JobNameInvIdwPDF, new JobParams("FileId", "13").ToArray(), 5, "pdf", out msg));
            Assert.Equal("JobQueueDisabled", msg);
        }

        [Fact]
        public void CreateInitiateJobs_PerVault_UserPasswordAndWinAuth()
        {
            VaultState lib = Srv.AddVault("Lib");
            // Each vault gets a JobUser account and one for the current Windows user, one for each
            // sign-in overload.
            foreach (VaultState v in new[] { V, lib }) { v.AddUser("JobUser", "JobUser"); v.AddUser(Environment.UserName, "x"); }
            lib.JobQueueEnabled = false;

            Assert.True(Jobber.CreateInitiateJobs(Srv.Name, out string log), log);
            // One log line per vault, joined by CRLF; a vault with its queue disabled is reported
            // but does not make the call fail.
            Assert.Equal("Vault [Vault]: job [RaldeRio.Import] created\r\nVault [Lib]: JobQueue not enabled", log);
            Job job = V.Jobs.Single();
            Assert.Equal(new object[] { "RaldeRio.Import", 7 }, new object[] { job.Typ, job.Priority });
            // IsInitiateJob recognizes the parameters of the job it created.
            Assert.True(Jobber.IsInitiateJob(new JobParams(job.ParamArray).ToDict));

            lib.JobQueueEnabled = true;
            Assert.True(Jobber.CreateInitiateJobsUsingWinAuth(Srv.Name, out log), log);
            Assert.Equal("Vault [Vault]: job [RaldeRio.Import] created\r\nVault [Lib]: job [RaldeRio.Import] created", log);
            // Vault's existing job is not queued again; only Lib gets a new one.
            Assert.Single(V.Jobs);
            Assert.Single(lib.Jobs);

            Assert.True(Jobber.CreateInitiateJobs(Srv.Name, "Administrator", "", -1, out log), log);
            // An unknown user makes the call throw instead of returning false.
            Assert.ThrowsAny<Exception>(() => Jobber.CreateInitiateJobs(Srv.Name, "nobody", null, 1, out log));
        }

        [Fact]
        public void JobParams_RulesAndEntityClass()
        {
            var p = new JobParams();
            p.Add("FileId", "5");
            p.Add(null, "x");
            // A second FileId is rejected.
            Assert.Throws<Exception>(() => p.Add(Jobber.CreateJobParam("FileId", "6")));
            // Name and value arrays of different lengths are rejected.
            Assert.Throws<Exception>(() => p.AddRange(new[] { "a" }, new string[0]));
            p.AddRange(new[] { "ItemId" }, new[] { "7" });
            Assert.Equal("7", p.GetParmValueByName("ItemId"));
            // An unknown parameter name throws instead of returning null.
            Assert.Throws<Exception>(() => p.GetParmValueByName("none"));

            // FileId maps to the FILE class, with its value 5 as the id.
            Assert.Equal(Entity.ClassIds.FILE, Jobber.GetEntClassByJobParms(p.ToDict, out long id));
            Assert.Equal(5, id);
            var custent = new Dictionary<string, string> { { "EntityClassId", "CUSTENT" }, { "EntityId", "x" } };
            // This CUSTENT entry, whose EntityId is not a number, throws.
            Assert.Throws<Exception>(() => Jobber.GetEntClassByJobParms(custent, out id));
            // With no recognized key, the class is N_A and the id is -1.
            Assert.Equal(Entity.ClassIds.N_A, Jobber.GetEntClassByJobParms(new Dictionary<string, string> { { "Other", "1" } }, out id));
            Assert.Equal(-1, id);
            // An empty dictionary cannot be turned into job parameters.
            Assert.Throws<Exception>(() => Jobber.CreateJobParams(new Dictionary<string, string>()));
        }
    }
}
