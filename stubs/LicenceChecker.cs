// Stand-in for RaldeRio's licence client (RaldeRio.LMS), which asks a licence server that is not here:
// it always refuses. No key, setting, date or build makes CheckLicence pass.
namespace RaldeRio.LMS
{
    public class LicenceChecker
    {
        public enum LicenseType { ltNone }
        public enum UILanguageEnum { uleCzech, uleEnglish }
        public enum LicenceNameType { lntLicenceCheckLocalStrict }

        private readonly string _product;
        private readonly UILanguageEnum _language;

        /// <summary>Takes what the real client sends to the licence server; only the product and language are used here.</summary>
        public LicenceChecker(string product, string productKey, LicenceNameType nameType, string licenceFile, string activationText,
            UILanguageEnum language, string server, object owner)
        {
            _product = product;
            _language = language;
        }

        /// <summary>Always false: there is no licence server, so no licence for the product.</summary>
        public bool CheckLicence(out LicenseType licenseType, out string errMsg)
        {
            licenseType = LicenseType.ltNone;
            errMsg = _language == UILanguageEnum.uleCzech
                ? string.Format("licenční server není k dispozici, {0} nemá licenci", _product)
                : string.Format("no licence server is reachable, {0} has no licence", _product);
            return false;
        }
    }
}
