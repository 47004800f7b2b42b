/*
 * Keeps Vault job parameters as a name-to-value map with unique names. Parameters can come from
 * single pairs, JobParam objects, sequences or parallel name and value arrays. ToArray turns the
 * map back into a JobParam array for a job call, and lookups throw when a name is missing.
 */
using System;
using System.Collections.Generic;
using Autodesk.Connectivity.WebServices;

namespace RaldeRio.VaultCommon
{
    public class JobParams
    {
        /// <summary>
        /// Keyed by parameter name, so each name holds one value; adding a second value under an
        /// existing name throws.
        /// </summary>
        private Dictionary<string, string> _jobParams = null;

        public JobParams()
        {
            _jobParams = new Dictionary<string, string>();
        }

        public JobParams(string jobParamName, string jobParamValue)
        {
            _jobParams = new Dictionary<string, string>();
            _jobParams.Add(jobParamName, jobParamValue);
        }

        public JobParams(JobParam jobParameter)
        {
            _jobParams = new Dictionary<string, string>();
            _jobParams.Add(jobParameter.Name, jobParameter.Val);
        }

        /// <summary>
        /// A null sequence gives an empty set. A repeated name throws from Dictionary.Add here, not
        /// the message thrown by Add(JobParam).
        /// </summary>
        public JobParams(IEnumerable<JobParam> jobParameters)
        {
            _jobParams = new Dictionary<string, string>();

            if (jobParameters == null)
                return;

            foreach (JobParam jobParameter in jobParameters)
                _jobParams.Add(jobParameter.Name, jobParameter.Val);
        }

        /// <summary>
        /// A null parameter is ignored, while a duplicate name throws before the map is touched.
        /// </summary>
        public void Add(JobParam jobParameter)
        {
            if (jobParameter == null)
                return;

            if (_jobParams.ContainsKey(jobParameter.Name))
                throw new Exception(string.Format("job parameter name [{0}] already on the list", jobParameter.Name));

            _jobParams.Add(jobParameter.Name, jobParameter.Val);
        }

        /// <summary>
        /// If either argument is null the pair is dropped without notice; a duplicate name still
        /// throws from Dictionary.Add.
        /// </summary>
        public void Add(string name, string value)
        {
            if (name == null || value == null)
                return;

            _jobParams.Add(name, value);
        }

        /// <summary>
        /// Each entry goes through Add(JobParam), so null entries are skipped. A duplicate stops
        /// the loop, leaving the earlier entries added.
        /// </summary>
        public void AddRange(IEnumerable<JobParam> jobParameters)
        {
            if (jobParameters == null)
                return;

            foreach (JobParam jobParam in jobParameters)
                Add(jobParam);
        }

        /// <summary>
        /// Arrays pair by index, so names[0] goes with vals[0]. Lengths 3 and 2 throw before
        /// anything is added.
        /// </summary>
        public void AddRange(string[] names, string[] vals)
        {
            if (names == null || vals == null)
                return;

            if (names.Length != vals.Length)
                throw new Exception("array lengths do not match");

            for (int ii = 0; ii < names.Length; ii++)
                Add(Jobber.CreateJobParam(names[ii], vals[ii]));
        }

        [Obsolete("use ToArray() instead")]
        public JobParam[] GetAllJobParams()
        {
            return ToArray();
        }

        /// <summary>
        /// Builds a new JobParam for each entry, in the map's enumeration order; an empty map gives
        /// an empty array.
        /// </summary>
        public JobParam[] ToArray()
        {
            List<JobParam> jparams = new List<JobParam>();

            foreach (KeyValuePair<string, string> jparam in _jobParams)
                jparams.Add(Jobber.CreateJobParam(jparam.Key, jparam.Value));

            return jparams.ToArray();
        }

        /// <summary>
        /// Checks first so that a missing name raises the message naming it, not a
        /// KeyNotFoundException.
        /// </summary>
        public string GetParmValueByName(string parmName)
        {
            if (!Exists(parmName))
                throw new Exception("parametr neexistuje: " + parmName);

            return _jobParams[parmName];
        }

        public bool Exists(string parmName)
        {
            return _jobParams.ContainsKey(parmName);
        }

        /// <summary>
        /// Returns the internal map itself, so changes made through it change this object.
        /// </summary>
        public Dictionary<string, string> ToDict
        {
            get { return _jobParams; }
        }
    }
}
