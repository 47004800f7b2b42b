/*
 * Exercises the file, logging, registry and INI helpers against the real temp folder, process
 * environment and current-user registry, so each test creates what it reads. The registry tests
 * first delete their section tree, so values left from an earlier run cannot supply a result. The
 * logger test points TEMP elsewhere only briefly and restores it in a finally block, because the
 * environment is shared with every other test in the process.
 */
using System;
using System.IO;
using RaldeRio.MfgCommon;
using Xunit;

namespace Tests.MfgCommon
{
    public class FilerRegistryLoggerTests
    {
        [Fact]
        public void DeleteFile_RemovesReadOnlyFiles_AndMissingOnesCount()
        {
            // The read-only attribute is set before deleting, so a pass shows DeleteFile gets past
            // the flag; a plain File.Delete on such a file throws UnauthorizedAccessException.
            string file = Path.Combine(Path.GetTempPath(), "filer_ro.txt");
            File.WriteAllText(file, "x");
            File.SetAttributes(file, FileAttributes.ReadOnly);
            // err starts non-empty, so the assertion below proves that a successful delete resets
            // it.
            string err = "old";
            Assert.True(Filer.DeleteFile(file, ref err));
            Assert.Equal("", err);
            Assert.False(File.Exists(file));
            // The file is already gone, so this second call shows that a missing file still counts
            // as success.
            Assert.True(Filer.DeleteFile(file, ref err));
        }

        [Fact]
        public void FileFolderAvailable_CreatesEveryMissingLevel()
        {
            // A unique folder name keeps runs apart; only the folders before the file name should
            // be created, three levels below the new top folder.
            string top = Path.Combine(Path.GetTempPath(), "filer_" + Guid.NewGuid().ToString("N"));
            Assert.True(Filer.FileFolderAvailable(top + @"\a\b\c\file.txt", out string err), err);
            Assert.True(Directory.Exists(Path.Combine(top, "a", "b", "c")));
            // Part of this path already exists, and the call must still report true.
            Assert.True(Filer.FileFolderAvailable(top + @"\a\file.txt", out err));
            Directory.Delete(top, true);
        }

        [Fact]
        public void GetFileNameWithoutInvalidPathChars_ReplacesEach()
        {
            // Both the slash and the NUL character are invalid, and each is replaced one for one,
            // so the nine-character name keeps its length.
            Assert.Equal("a_b_c.txt", Filer.GetFileNameWithoutInvalidPathChars("a/b\0c.txt", '_'));
        }

        [Fact]
        public void LogFileNames_FollowTheLocation()
        {
            // Expected names are built from the day, the executable's file name taken from the
            // first command-line argument, and the folder each location maps to: the default is
            // the startup folder, while app_NotSpecified and the log file use TEMP.
            string day = DateTime.Now.ToString("yyyy-MM-dd");
            string program = "\\" + Path.GetFileName(Environment.GetCommandLineArgs()[0]);
            Assert.Equal(Environment.GetEnvironmentVariable("TEMP") + program + "_" + day + ".log", Filer.GetLogFullFileName());
            Assert.Equal(Environment.GetEnvironmentVariable("TEMP") + program, Filer.GetFullFileNameWoExt(Filer.eFileLocation.app_NotSpecified));
            Assert.Equal(System.Windows.Forms.Application.StartupPath + program, Filer.GetFullFileNameWoExt());
            Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + program, Filer.GetFullFileNameWoExt(Filer.eFileLocation.LocalAppData));
            Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + program, Filer.GetFullFileNameWoExt(Filer.eFileLocation.RoamingThenCommon));
        }

        [Fact]
        public void Logger_AppendsDatedLines_AndNeverThrows()
        {
            string log = Path.Combine(Environment.GetEnvironmentVariable("TEMP"), Path.GetFileName(Environment.GetCommandLineArgs()[0]) + "_" + DateTime.Now.ToString("yyyy-MM-dd") + ".log");
            // A fresh GUID marks this run's lines, since the shared daily log may already hold
            // lines from earlier runs.
            string mark = Guid.NewGuid().ToString();
            Logger.WriteLog(Filer.eFileLocation.TempFolder, Logger.eLogLevel.Error, mark, new InvalidOperationException("broken"));
            Logger.WriteLog(Filer.eFileLocation.TempFolder, Logger.eLogLevel.Debug, mark, null);
            string[] lines = Array.FindAll(File.ReadAllLines(log), l => l.Contains(mark));
            Assert.Equal(2, lines.Length);
            // Only the Error line is checked in detail: it starts with the date and carries the
            // level name and the exception's type name and message.
            Assert.StartsWith(DateTime.Now.ToString("yyyy-MM-dd"), lines[0]);
            Assert.Contains("Error", lines[0]);
            Assert.Contains("InvalidOperationException: broken", lines[0]);

            string old = Environment.GetEnvironmentVariable("TEMP");
            // With TEMP pointing at a folder that does not exist the write cannot succeed, and the
            // test passes only if WriteLog does not throw.
            Environment.SetEnvironmentVariable("TEMP", "/nonexistent/dir");
            try { Logger.WriteLog(Filer.eFileLocation.TempFolder, Logger.eLogLevel.LogFatal, "lost", null); }
            finally { Environment.SetEnvironmentVariable("TEMP", old); }
        }

        [Fact]
        public void Registry_SetGetDelete_PerCallingAssembly()
        {
            Registry.DeleteTree("RegTest");
            Assert.Equal("dflt", Registry.GetUserSetting("RegTest", "k", "dflt"));
            Registry.SetUserSetting("RegTest", "k", "v1");
            Registry.SetUserSetting("RegTest", "k2", "v2");
            Assert.Equal("v1", Registry.GetUserSetting("RegTest", "k", "dflt"));
            // The key lies under the current user's Software branch, in a subkey named after the
            // calling assembly (Tests) and then the section.
            Assert.NotNull(Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\RaldeRio\Tests\RegTest"));

            Registry.DeleteUserSetting("RegTest", "k");
            // Deleting a value that is already gone must not throw, and likewise a second
            // DeleteTree below.
            Registry.DeleteUserSetting("RegTest", "k");
            Assert.Equal("dflt", Registry.GetUserSetting("RegTest", "k", "dflt"));
            Assert.Equal("v2", Registry.GetUserSetting("RegTest", "k2", "dflt"));

            Registry.DeleteTree("RegTest");
            Registry.DeleteTree("RegTest");
            Assert.Equal("dflt", Registry.GetUserSetting("RegTest", "k2", "dflt"));

            // A null section name maps to the Settings section.
            Registry.SetUserSetting(null, "k", "in settings");
            Assert.Equal("in settings", Registry.GetUserSetting("Settings", "k", "dflt"));
        }

        [Fact]
        public void Registry_FallsBackToBrinenix_OnlyWhenTheSectionIsMissing()
        {
            Registry.DeleteTree("Legacy");
            // A value is planted under the older root, using the same assembly and section path.
            using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\BRINENIX\Tests\Legacy"))
                key.SetValue("k", "old value");
            Assert.Equal("old value", Registry.GetUserSetting("Legacy", "k", "dflt"));

            // Writing any value creates the section under the current root; from then on the older
            // root is no longer read, so the planted value gives way to the default.
            Registry.SetUserSetting("Legacy", "other", "x");
            Assert.Equal("dflt", Registry.GetUserSetting("Legacy", "k", "dflt"));
            Registry.DeleteTree("Legacy");
        }

        [Fact]
        public void IniFile_ReadsSectionKeys_OrTheDefault()
        {
            string ini = Path.Combine(Path.GetTempPath(), "inifile_test.ini");
            // The file holds a comment line, a decoy Server key in another section, a padded key
            // with a padded value, and a key with nothing after the equals sign.
            File.WriteAllLines(ini, new[] { "; comment", "[Other]", "Server=wrong", "[SQLServer]", " server = srv01 ", "SystemDB=" });
            // Section names match regardless of case, and the spaces around both the key and the
            // value are trimmed.
            Assert.Equal("srv01", IniFile.ReadIniValue(ini, "sqlserver", "Server", "d"));
            // A key with an empty value yields an empty string, not the default.
            Assert.Equal("", IniFile.ReadIniValue(ini, "SQLServer", "SystemDB", "d"));
            Assert.Equal("d", IniFile.ReadIniValue(ini, "SQLServer", "Missing", "d"));
            Assert.Equal("d", IniFile.ReadIniValue(ini, "Nothing", "Server", "d"));
            Assert.Equal("d", IniFile.ReadIniValue(ini + ".missing", "SQLServer", "Server", "d"));
        }
    }
}
