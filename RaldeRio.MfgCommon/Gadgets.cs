/*
 * Helpers for the current Windows login name, optionally prefixed with the domain, and for
 * stripping accents from text.
 */
using System;
using System.Globalization;
using System.Text;

namespace RaldeRio.MfgCommon
{
    public static class Gadgets
    {
        /// <summary>
        /// přihlašovací jméno uživatele, s doménou jako DOMAIN\user
        /// </summary>
        public static string GetUserLoginName(bool withDomain)
        {
            return withDomain ? Environment.UserDomainName + "\\" + Environment.UserName : Environment.UserName;
        }

        /// <summary>
        /// odstraní diakritiku, např. "Šroub" -> "Sroub"
        /// </summary>
        public static string RemoveDiacritics(string text)
        {
            StringBuilder sb = new StringBuilder();
            // FormD splits a letter like "é" into "e" plus a combining mark. Such marks are
            // dropped and the rest is recomposed with FormC. A null text throws here.
            foreach (char c in text.Normalize(NormalizationForm.FormD))
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    sb.Append(c);
            }
            return sb.ToString().Normalize(NormalizationForm.FormC);
        }
    }
}
