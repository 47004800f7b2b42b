/*
 * Provides file-system helpers: deleting a file even when it is read-only, creating a file's
 * missing folders, replacing characters that are invalid in file names, and building log or data
 * file paths. Paths are built in steps: GetFullFileNameWoExt picks a base folder from
 * eFileLocation and appends the running program's name from the first command-line argument.
 * GetLogFullFileName then adds a date suffix, which gives one log file per day.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace RaldeRio.MfgCommon
{
    public static class Filer
    {
        public static bool DeleteFile(string sFullFileName, ref string sErr)
        {
            // A missing file counts as success and leaves sErr unchanged.
            if (File.Exists(sFullFileName))
            {
                try
                {
                    // A read-only file is reset to Normal first, since File.Delete refuses
                    // read-only files.
                    if ((File.GetAttributes(sFullFileName) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        File.SetAttributes(sFullFileName, FileAttributes.Normal);
                    }
                    File.Delete(sFullFileName);
                    sErr = "";
                    return true;
                }
                catch (Exception ex)
                {
                    sErr = ex.Message;
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        [System.Obsolete("použij System.IO.Path.GetDirectoryName()", false)]
        public static string GetPathFromFfn(string fullFileName)
        { return Path.GetDirectoryName(fullFileName); }

        /// <summary>
        /// Returns true at once when the folder exists. Otherwise it walks the backslash positions
        /// below the root and creates each missing level in turn. Example: "C:\a\b\f.txt" with only
        /// C:\a present checks "C:\a", then creates "C:\a\b".
        /// </summary>
        public static bool FileFolderAvailable(string fullFileName, out string errMsg)
        {
            bool ret = true;
            errMsg = "";
            // existuje, proc delat neco jineho???
            string folder = Path.GetDirectoryName(fullFileName) + @"\";
            if (Directory.Exists(folder)) return ret;

            string root = Path.GetPathRoot(folder); // "c:\"
            try
            {
                // vytvorit adresar pokus neexistuje
                int iSlashPos = folder.IndexOf(@"\", root.Length + 1);
                while (iSlashPos > 0)
                {
                    if (!Directory.Exists(folder.Substring(0, iSlashPos)))
                    {
                        Directory.CreateDirectory(folder.Substring(0, iSlashPos));
                    }
                    iSlashPos = folder.IndexOf(@"\", iSlashPos + 1);
                }
            }
            catch (Exception ex)
            {
                ret = false;
                errMsg = ex.Message;
            }
            return ret;
        }
        /// <summary>
        /// replacuje invalid chars souborovy operace "GetInvalidFileNameChars()" pomoci parametru "charToReplaceInvalidChar"
        /// </summary>
        public static string GetFileNameWithoutInvalidPathChars(string fileName, Char charToReplaceInvalidChar)
        {
            // Every character from GetInvalidFileNameChars is replaced, path separators included,
            // so this is meant for a bare file name, not a full path.
            string ret = fileName;
            char[] chars = Path.GetInvalidFileNameChars();
            foreach (char c in chars)
            {
                ret = ret.Replace(c, charToReplaceInvalidChar);
            }
            return ret;
        }


        /// <summary>
        /// default location of log file
        /// </summary>
        public static string GetLogFullFileName()
        {
            return (GetLogFullFileName(eFileLocation.TempFolder));
        }

        public static string GetLogFullFileName(eFileLocation eLogFileLocation)
        {
            // Appends today's date to the base name. If the program's first argument ends in
            // MyApp.exe and the temp folder is used, the result is TEMP\MyApp.exe_yyyy-MM-dd.log,
            // a new file each day.
            return (String.Format("{0}_{1}.log", Filer.GetFullFileNameWoExt(eLogFileLocation), DateTime.Now.ToString("yyyy-MM-dd")));
        }

        public static string GetFullFileNameWoExt()
        {
            return (GetFullFileNameWoExt(eFileLocation.AppFolder));
        }


        public enum eFileLocation
        {
            TempFolder,
            AppFolder,
            LocalAppData,
            RoamingThenCommon,
            app_NotSpecified
        }

        public static string GetFullFileNameWoExt(eFileLocation eLocation)
        {
            string logFileName = string.Empty;

            // AppFolder uses the startup folder, and RoamingThenCommon falls back to common app
            // data when the roaming path is empty. TempFolder, app_NotSpecified and any other
            // value use the TEMP environment variable.
            switch (eLocation)
            {
                case eFileLocation.AppFolder:
                    logFileName += Application.StartupPath;
                    break;
                case eFileLocation.LocalAppData:
                    logFileName += Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    break;
                case eFileLocation.RoamingThenCommon:
                    string roaming = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    logFileName += roaming.Length > 0 ? roaming : Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                    break;
                default:
                    logFileName += Environment.GetEnvironmentVariable("TEMP");
                    break;
            }

            // Adds a backslash and the text after the last backslash or slash of the first
            // command-line argument. When neither is present, LastIndexOfAny gives -1, so the +1
            // keeps the whole argument.
            logFileName += '\\' + Environment.GetCommandLineArgs()[0].Substring(
              Environment.GetCommandLineArgs()[0].LastIndexOfAny(new[] { '\\', '/' }) + 1);
            return logFileName;
        }
    }
}
