using System;
using System.IO;

namespace RaldeRio.MfgCommon
{
    /// <summary>
    /// zápis do logovacího souboru (Filer.GetLogFullFileName)
    /// </summary>
    public static class Logger
    {
        public enum eLogLevel
        {
            Debug,
            Error,
            eError,
            LogFatal
        }

        /// <summary>
        /// připíše jeden datovaný řádek (úroveň, zpráva, text výjimky); chyba zápisu se do volajícího nepropaguje
        /// </summary>
        public static void WriteLog(Filer.eFileLocation eLogFileLocation, eLogLevel logLevel, string message, Exception ex)
        {
            try
            {
                string line = String.Format("{0:yyyy-MM-dd HH:mm:ss}\t{1}\t{2}\t{3}", DateTime.Now, logLevel, message, ex == null ? "" : ex.ToString().Replace("\r\n", " | ").Replace("\n", " | "));
                File.AppendAllText(Filer.GetLogFullFileName(eLogFileLocation), line + Environment.NewLine);
            }
            catch { }
        }
    }
}
