using System.Text;
using Microsoft.Win32;

namespace EmailManager
{
  // Outlook keeps an account's values as REG_BINARY: UTF-16 with a closing NUL
  public class Outlook
  {
    WindowsRegistry reg = new WindowsRegistry();

    // name is "Email" or "Out_Server" (Outlook's "SMTP Server"), "" when missing
    public string GetECValue(string version, string fullKeyName, string name, string errorCaller)
    {
      object value = reg.Reg_ReadValue(RegistryHive.CurrentUser, RegistryView.Default, fullKeyName, name == "Out_Server" ? "SMTP Server" : name, errorCaller + "->GetECValue(1)");
      return value is byte[] ? Encoding.Unicode.GetString((byte[])value).TrimEnd('\0') : "";
    }

    public bool SetECValue(string version, string fullKeyName, string name, string value, string errorCaller)
    {
      return reg.Reg_WriteValue(RegistryHive.CurrentUser, RegistryView.Default, fullKeyName, name == "Out_Server" ? "SMTP Server" : name, Encoding.Unicode.GetBytes(value + "\0"), RegistryValueKind.Binary, errorCaller + "->SetECValue(1)");
    }
  }
}
