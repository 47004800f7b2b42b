using System;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Reflection;

namespace RaldeRio.MfgCommon
{
  public class Registry
  {
    // uložit uživatelské nastavení do registrů
    public static void SetUserSetting(string sOptionalSectionName, string sKeyName, string sValue)
    {
      if (string.IsNullOrEmpty(sOptionalSectionName))
        sOptionalSectionName = "Settings";

      // The key is per user and per calling assembly, so each tool keeps its own settings under
      // Software\RaldeRio.
      string strGUID = "Software\\RaldeRio\\" + Assembly.GetCallingAssembly().GetName().Name + "\\" + sOptionalSectionName;
      RegistryKey myKey;
      // CreateSubKey opens the key or creates it, so the first write needs no setup.
      myKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(strGUID);
      using (myKey)
        myKey.SetValue(sKeyName, sValue);
    }

    // smazat uživatelské nastavení z registrů
    public static void DeleteUserSetting(string sOptionalSectionName, string sKeyName)
    {
      if (string.IsNullOrEmpty(sOptionalSectionName))
        sOptionalSectionName = "Settings";

      string strGUID = "Software\\RaldeRio\\" + Assembly.GetCallingAssembly().GetName().Name + "\\" + sOptionalSectionName;
      RegistryKey myKey;
      myKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(strGUID, true);
      if (myKey == null)
        return;
      try
      {
        // A missing value throws, and the catch turns that into a silent no-op.
        myKey.DeleteValue(sKeyName);
      }
      catch { }
      myKey.Close();
    }

    // smazat celou sekci nastavení
    public static void DeleteTree(string sOptionalSectionName)
    {
      if (string.IsNullOrEmpty(sOptionalSectionName))
        sOptionalSectionName = "Settings";

      string strGUID = "Software\\RaldeRio\\" + Assembly.GetCallingAssembly().GetName().Name + "\\" + sOptionalSectionName;
      try
      {
        // Deletes the whole section with all its values. A missing section is ignored through the
        // catch.
        Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(strGUID);
      }
      catch { }
    }

    // načíst uživatelské nastavení z registrů
    public static String GetUserSetting(string sOptionalSectionName, string sKeyName, string sDefaultValue)
    {
      if (string.IsNullOrEmpty(sOptionalSectionName))
        sOptionalSectionName = "Settings";

      // nejprve zkusit GUID počátek s '\RaldeRio', pak teprve generický BRINENIX registr
      string strGUID = "Software\\RaldeRio\\" + Assembly.GetCallingAssembly().GetName().Name + "\\" + sOptionalSectionName;
      RegistryKey myKey;
      // The RaldeRio path is tried first. The BRINENIX path is used only when the RaldeRio section
      // does not exist at all, not when only the value is missing there.
      myKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(strGUID);
      if (myKey == null)
      {
        // jinak zkusit BRINENIX registr
        strGUID = "Software\\BRINENIX\\" + Assembly.GetCallingAssembly().GetName().Name + "\\" + sOptionalSectionName;
        myKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(strGUID);
        // jinak předat defaultní hodnotu
        if (myKey == null)
          return sDefaultValue;
      }
      // A value that is missing returns sDefaultValue, a null default too.
      using (myKey)
        return myKey.GetValue(sKeyName, sDefaultValue)?.ToString();
    }
  }
}
