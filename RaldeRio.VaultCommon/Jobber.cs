/*
 * Queues jobs on an Autodesk Vault job queue and reads back the parameters of jobs it is handed.
 * CreateJob wraps JobService.AddJob and turns SOAP faults into a bool plus a message, and
 * CreateJobParam and CreateJobParams build the parameter arrays it takes. The CreateInitiateJobs
 * overloads list every library on a server through an anonymous connection and sign in to each one
 * with a user and password or with Windows credentials. Where a library's queue is enabled, they
 * call CreateInitiateJob, which adds one "RaldeRio.Import" job carrying action=initiate.
 * IsInitiateJob and GetEntClassByJobParms work the other way, classifying a job from its
 * name-to-value parameter dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Connectivity.WebServicesTools;
using RaldeRio.MfgCommon;

namespace RaldeRio.VaultCommon
{
    /// <summary>
    /// Stateless: every member is a constant or a static method, so nothing is kept between calls.
    /// </summary>
    public class Jobber
    {

        private const string _jobTypeBase = "RaldeRio.";
        public const string JobTypeInitiate = "RaldeRio.Import";
        public const int InitiateJobPriority = 7;  //low = 1.....high = 8;  

        //----nove typy jobu
        [Obsolete("nahrazeno JobName*", true)]
        public const string JobTypePdfCreate = "RaldeRio.PDF.Create";
        /// <summary>
        /// The true argument makes any use of these obsolete constants a compile error, so callers
        /// have to switch to the JobName* constants.
        /// </summary>
        [Obsolete("nahrazeno JobName*", true)]
        public const string JobTypeDxfCreate = "RaldeRio.DXF.Create";
        [Obsolete("nahrazeno JobName*", true)]
        public const string JobTypeSatCreate = "RaldeRio.SAT.Create";
        [Obsolete("nahrazeno JobName*", true)]
        public const string JobTypeStpCreate = "RaldeRio.STP.Create";
        //priprava na jednotlivy nazvy jobbu
        public const string JobNameInvIdwPDF = "RaldeRio.PDF.Create.idw";
        /// <summary>
        /// Each name joins the prefix, the output format, "Create" and the source file extension;
        /// the AutoCAD dwg name has an extra segment so it differs from the Inventor dwg name.
        /// </summary>
        public const string JobNameInvDwgPDF = "RaldeRio.PDF.Create.dwg";
        public const string JobNameAcadDwgPDF = "RaldeRio.PDF.Create.AutoCAD.dwg";
        public const string JobNameInvIptDXF = "RaldeRio.DXF.Create.ipt";
        public const string JobNameInvIptSTEP = "RaldeRio.STEP.Create.ipt";
        public const string JobNameInvIamSTEP = "RaldeRio.STEP.Create.iam";
        public const string JobNameOfficeDocPDF = "RaldeRio.PDF.Create.doc";
        public const string JobNameOfficeDocxPDF = "RaldeRio.PDF.Create.docx";
        public const string JobNameOfficeDocmPDF = "RaldeRio.PDF.Create.docm";
        public const string JobNameOfficeXlsPDF = "RaldeRio.PDF.Create.xls";
        public const string JobNameOfficeXlsxPDF = "RaldeRio.PDF.Create.xlsx";
        public const string JobNameOfficeXlsmPDF = "RaldeRio.PDF.Create.xlsm";

        /// <summary>
        /// Returns true when AddJob succeeds or the fault code is 237, and false otherwise. Nothing
        /// is rethrown: msg is empty on plain success, holds the exception text for non-SOAP
        /// exceptions, and stays empty for SOAP faults other than 237 and 240.
        /// </summary>
        public static bool CreateJob(
            Autodesk.Connectivity.WebServices.JobService jobSvc, 
            string jobType, 
            Autodesk.Connectivity.WebServices.JobParam[] jobParams, 
            int priority, 
            string jobDescr, 
            out string msg)
        {

            msg = "";
            bool r = false;

            try
            {

                // Values below 1 are raised to 1; values above 8 are passed on unchanged.
                if (priority < 1) priority = 1;

                jobSvc.AddJob(jobType, jobDescr, jobParams, priority);

                r = true; //ok
            }
            catch (System.Web.Services.Protocols.SoapException soapex)
            {
                // The fault's error code is compared as a string, so the cases below match the
                // text "237" and "240".
                string err = AdmsGadgets.GetErrorCodeString(soapex);

                switch (err)
                {
                    // job with similar action scheduled to run
                    case "237":
                        // Counted as success, so CreateInitiateJob reports the job as created and
                        // the library loops keep r true.
                        r = true;
                        msg = string.Format("Job [{0}] je již ve frontě - zkontrolujte stav zpracování", jobDescr);
                        Logger.WriteLog(Filer.eFileLocation.RoamingThenCommon, Logger.eLogLevel.Debug, msg , null);
                        break;

                    // Job Queue is not enabled
                    case "240":
                        msg = "JobQueueDisabled";
                        Logger.WriteLog(Filer.eFileLocation.RoamingThenCommon, Logger.eLogLevel.Error, msg, null);
                        break;

                    default:
                        // This text goes only to the log, together with the exception; msg is left
                        // empty in this case.
                        string omsg = string.Format("CreateJob [{0}] failed; SoapException.Message=[{1}]; ErrorCode=[{2}]",
                            jobDescr, soapex.Message, err);
                        Logger.WriteLog(Filer.eFileLocation.RoamingThenCommon, Logger.eLogLevel.Error, omsg, soapex);
                        break;
                }
               
            }

            catch (Exception ex)
            {
                // Any other exception, for example a NullReferenceException from a null jobSvc,
                // returns false with the exception text in msg.
                msg = ex.Message;
                Logger.WriteLog(Filer.eFileLocation.RoamingThenCommon, Logger.eLogLevel.Error,
                    string.Format( "CreateJob [{0}] failed; Exception.Message=[{1}]", jobDescr, ex.Message), ex);
            }

            return r;
        }



        /// <summary>
        /// Builds a single name/value pair; neither argument is checked, so null or empty values
        /// are passed on to the server as they are.
        /// </summary>
        public static Autodesk.Connectivity.WebServices.JobParam CreateJobParam(string name, string val)
        {
            Autodesk.Connectivity.WebServices.JobParam r = new Autodesk.Connectivity.WebServices.JobParam();
            r.Name = name;
            r.Val = val;
            return r;
        }

        public static Autodesk.Connectivity.WebServices.JobParam[] CreateJobParams(Dictionary<string, string> ParamNamesAndVals)
        {
            // A null or empty dictionary throws instead of producing an empty array, so every
            // array built this way has at least one parameter.
            if (ParamNamesAndVals == null || ParamNamesAndVals.Count == 0) throw new Exception("seznam JobParametrů prázdný");

            List<Autodesk.Connectivity.WebServices.JobParam> r = new List<Autodesk.Connectivity.WebServices.JobParam>();

            // Dictionary keys are unique, so no name appears twice; the array follows the
            // dictionary's enumeration order.
            foreach (var kv in ParamNamesAndVals)
            {
                r.Add(CreateJobParam(kv.Key, kv.Value));
            }

            return r.ToArray();
        }



        public static bool CreateInitiateJobs(string serverName, out string jobLogMsg)
        {
            // Null user and password fall back to the account in the user settings, by default
            // "JobUser"; -1 selects the default priority.
            return CreateInitiateJobs(serverName, null, null, -1, out jobLogMsg);
        }

        /// <summary>
        /// Each library's job gets the given priority; below 1 it gets CreateInitiateJob's default
        /// priority. r starts true and only turns false when a job fails.
        /// </summary>
        public static bool CreateInitiateJobs(string serverName, string user, string password, int priority, out string jobLogMsg)
        {
            // Without a user, the account comes from the user settings (section "Jobber", values
            // "User" and "Password"), by default user "JobUser" with password "JobUser"; a password
            // that is given, or a given user's empty one, is used as it is.
            if (string.IsNullOrWhiteSpace(user) && string.IsNullOrWhiteSpace(password)) password = Registry.GetUserSetting("Jobber", "Password", "JobUser");
            // The password check above has to run first, while user is still blank; swapping the
            // two lines would mean the password lookup never happens.
            if (string.IsNullOrWhiteSpace(user)) user = Registry.GetUserSetting("Jobber", "User", "JobUser");


            bool r = true;
            jobLogMsg = "";

            // The anonymous connection only lists the libraries. Each job is added through its own
            // signed-in manager below, and this manager is disposed when the loop ends or an
            // exception leaves it.
            using (Autodesk.Connectivity.WebServicesTools.WebServiceManager webSvcMgr = new WebServiceManager(new AnonymousCredentials(serverName)))
            {

                //job pro kazdy vault knihovny
                foreach (Autodesk.Connectivity.WebServices.KnowledgeVault kv in webSvcMgr.FilestoreVaultService.GetAllKnowledgeVaults())
                {
                    // Separates each library's log entry with a line break, as in the Windows
                    // authentication overload.
                    jobLogMsg += ((string.IsNullOrWhiteSpace(jobLogMsg) ? "" : "\r\n"));

                    // Created outside the try, so the finally always disposes it. If
                    // GetJobQueueEnabled throws, the exception leaves the method and the remaining
                    // libraries get no job.
                    WebServiceManager kvMgr = new WebServiceManager(
                        new UserPasswordCredentials(serverName, kv.Name, user, password));

                    try
                    {
                        jobLogMsg += string.Format("Vault [{0}]: ", kv.Name);

                        //zjisti  "Job Queue Management Status"  v "Server Options>Location>Job Queue",
                        // pokud neni povoleny (bude cervena) tak v, pokud je povoleny (Actise) tak vytvor JOB
                        if (kvMgr.JobService.GetJobQueueEnabled())
                        {
                            string jlm = null;
                            // CreateInitiateJob sits before && r, so a job is still attempted for
                            // every library after an earlier failure. Any single failure makes the
                            // final result false. Example: success, failure, success gives r =
                            // true, false, false.
                            r = CreateInitiateJob(kvMgr.JobService, priority, out jlm) && r;
                            jobLogMsg += jlm;
                        }
                        else
                        {
                            // A disabled queue is only noted in the text and leaves r unchanged,
                            // so it does not count as a failure.
                            jobLogMsg += "JobQueue not enabled";
                        }  
                    }
                    finally
                    {
                        if (kvMgr != null) kvMgr.Dispose();
                    }
                }
            }

            return r;
        }

        public static bool CreateInitiateJobsUsingWinAuth(string serverName, out string jobLogMsg)
        {
            return CreateInitiateJobsUsingWinAuth(serverName, -1, out jobLogMsg);
        }

        /// <summary>
        /// Each library's job gets the given priority, as above; each library is signed in with
        /// the current Windows identity.
        /// </summary>
        public static bool CreateInitiateJobsUsingWinAuth(string serverName, int priority, out string jobLogMsg)
        {
            bool r = true;
            jobLogMsg = "";

            using (Autodesk.Connectivity.WebServicesTools.WebServiceManager webSvcMgr = new WebServiceManager(new AnonymousCredentials(serverName)))
            {
                //job pro kazdy vault knihovny
                foreach (Autodesk.Connectivity.WebServices.KnowledgeVault kv in webSvcMgr.FilestoreVaultService.GetAllKnowledgeVaults())
                {
                    jobLogMsg += ((string.IsNullOrWhiteSpace(jobLogMsg) ? "" : "\r\n"));

                    // Same per-library flow as the user/password overload; only the credentials
                    // differ.
                    WebServiceManager kvMgr = new WebServiceManager(
                        new WinAuthCredentials(serverName, kv.Name));

                    try
                    {
                        jobLogMsg += string.Format("Vault [{0}]: ", kv.Name);

                        //zjisti  "Job Queue Management Status"  v "Server Options>Location>Job Queue",
                        // pokud neni povoleny (bude cervena) tak v, pokud je povoleny (Actise) tak vytvor JOB
                        if (kvMgr.JobService.GetJobQueueEnabled())
                        {
                            string jlm = null;
                            // As above, the call runs before && r, so every enabled library gets
                            // its attempt.
                            r = CreateInitiateJob(kvMgr.JobService, priority, out jlm) && r;
                            jobLogMsg += jlm;
                        }
                        else
                        {
                            jobLogMsg += "JobQueue not enabled";
                        }  
                    }
                    finally
                    {
                        if (kvMgr != null) kvMgr.Dispose();
                    }
                }
            }

            return r;
        }

        public static bool CreateInitiateJob(Autodesk.Connectivity.WebServices.JobService jobSvc, out string jobLogMsg)
        {
            // Uses InitiateJobPriority, which is 7.
            return CreateInitiateJob(jobSvc, InitiateJobPriority, out jobLogMsg);
        }

        public static bool CreateInitiateJob(Autodesk.Connectivity.WebServices.JobService jobSvc, int priority, out string jobLogMsg)
        {
            // Any value below 1, such as the -1 passed by the short overloads, becomes 7, so
            // CreateJob's own raise to 1 never applies on this path.
            if (priority < 1) priority = InitiateJobPriority;

            var jobParams = new Autodesk.Connectivity.WebServices.JobParam[]
            {
                // Specify the job processor action.
                CreateJobParam("action", "initiate")
            };


            string msg = null;

            // The job type also serves as the description, so log and duplicate messages show
            // "RaldeRio.Import".
            if (CreateJob(jobSvc, JobTypeInitiate, jobParams, priority, JobTypeInitiate, out msg))
            {
                // Also reached when the job was already queued, because CreateJob returns true for
                // fault 237.
                jobLogMsg = string.Format("job [{0}] created", JobTypeInitiate);
                return true;
            }
            else
            {
                // msg can be empty here when CreateJob only logged a SOAP fault other than 237 or
                // 240, which leaves just the prefix.
                jobLogMsg = string.Format("Error creating job [{0}]: {1}", JobTypeInitiate, msg);
                return false;
            }
        }

        public static bool IsInitiateJob(Dictionary<string, string> jobParams)
        {
            bool r = false;
            // A null or empty dictionary is never an initiate job.
            if (jobParams == null || jobParams.Count == 0) return r;

            // The value is matched ignoring case, so "Initiate" and "INITIATE" both count; the key
            // lookup uses the dictionary's own comparer.
            if (jobParams.ContainsKey("action") && jobParams["action"].Equals("initiate", StringComparison.InvariantCultureIgnoreCase)) r = true;

            return r;
        }

        /// <summary>
        /// Checks run in a fixed order: EntityClassId equal to "CUSTENT", then FileId, ItemId and
        /// ChangeOrderId. The first match decides both the class and the key that supplies ent_id.
        /// Example: {"FileId":"42","ItemId":"7"} gives FILE with ent_id 42. When nothing matches,
        /// the result is N_A with ent_id -1.
        /// </summary>
        public static Entity.ClassIds GetEntClassByJobParms(Dictionary<string, string> jobParams, out long ent_id)
        {
            Entity.ClassIds r = Entity.ClassIds.N_A;
            ent_id = -1;

            if (jobParams == null || jobParams.Count == 0) return r;

            // The comparison is case-sensitive, so "custent" does not match and falls through to
            // the id checks below.
            if (jobParams.ContainsKey("EntityClassId") && jobParams["EntityClassId"].Equals("CUSTENT"))
            {
                r = Entity.ClassIds.CUSTENT;

                // A missing or non-numeric id throws instead of returning a class with no usable
                // id; by then TryParse has set ent_id to 0.
                if (!jobParams.ContainsKey("EntityId") || !long.TryParse(jobParams["EntityId"], out ent_id)) throw new Exception("job pro CUSTENT - parametr EntityId chybí nebo neplatný");
            }
            else if (jobParams.ContainsKey("FileId"))
            {
                r = Entity.ClassIds.FILE;

                if (!jobParams.ContainsKey("FileId") || !long.TryParse(jobParams["FileId"], out ent_id)) throw new Exception("job pro FILE - parametr FileId chybí nebo neplatný");
            }
            else if (jobParams.ContainsKey("ItemId"))
            {
                // Only reached when FileId is absent, so an item id is used only for jobs without
                // a file id.
                r = Entity.ClassIds.ITEM;

                if (!jobParams.ContainsKey("ItemId") || !long.TryParse(jobParams["ItemId"], out ent_id)) throw new Exception("job pro ITEM - parametr ItemId chybí nebo neplatný");
            }
            else if (jobParams.ContainsKey("ChangeOrderId"))
            {
                // ChangeOrderId is checked last, so it is used only when neither FileId nor ItemId
                // is present.
                r = Entity.ClassIds.CO;

                if (!jobParams.ContainsKey("ChangeOrderId") || !long.TryParse(jobParams["ChangeOrderId"], out ent_id)) throw new Exception("job pro CO - parametr ChangeOrderId chybí nebo neplatný");
            }


            return r;
        }

    }
}
