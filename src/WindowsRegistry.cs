/*
 * Thin wrappers over the Microsoft.Win32 registry for a given hive and view. Each method opens the
 * base key, disposes its keys, catches every exception, logs it through ErrorHandler, and returns
 * a fallback: an empty array, null, or false. Callers can therefore use the results without their
 * own try blocks.
 */
using System;
using Microsoft.Win32;

namespace EmailManager
{
  public class WindowsRegistry
  {
    ErrorHandler eh = new ErrorHandler();

    // names of the subkeys of key, none when the key is missing
    public string[] Reg_IterateSubKeys(RegistryHive hive, RegistryView view, string key)
    {
      try
      {
        using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, view))
        using (RegistryKey subKey = baseKey.OpenSubKey(key))
          return subKey == null ? new string[0] : subKey.GetSubKeyNames();
      }
      catch (Exception ex)
      {
        eh.ErrorLog("Reg_IterateSubKeys(1)", null, ex);
        return new string[0];
      }
    }

    // the value, null when missing
    public object Reg_ReadValue(RegistryHive hive, RegistryView view, string key, string valueName, string errorCaller)
    {
      try
      {
        using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, view))
        using (RegistryKey subKey = baseKey.OpenSubKey(key))
          return subKey == null ? null : subKey.GetValue(valueName);
      }
      catch (Exception ex)
      {
        eh.ErrorLog(errorCaller + "->Reg_ReadValue(1)", null, ex);
        return null;
      }
    }

    // creates the key when needed
    public bool Reg_WriteValue(RegistryHive hive, RegistryView view, string key, string valueName, object value, RegistryValueKind kind, string errorCaller)
    {
      try
      {
        using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, view))
        using (RegistryKey subKey = baseKey.CreateSubKey(key))
          subKey.SetValue(valueName, value, kind);
        // True only when the value was written; any exception leads to false.
        return true;
      }
      catch (Exception ex)
      {
        eh.ErrorLog(errorCaller + "->Reg_WriteValue(1)", null, ex);
        return false;
      }
    }

    public void Reg_DeleteKey(RegistryHive hive, RegistryView view, string key, string errorCaller)
    {
      try
      {
        using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, view))
          baseKey.DeleteSubKeyTree(key, false);
      }
      catch (Exception ex)
      {
        eh.ErrorLog(errorCaller + "->Reg_DeleteKey(1)", null, ex);
      }
    }
  }
}
