using System.Security.Cryptography;
using System.Text;
using System.Windows;
using Microsoft.Win32;

namespace EmailManager
{
  public class TravelCredentials
  {
    WindowsRegistry reg = new WindowsRegistry();

    // 0 when the saved credentials sign in to the portal, nothing saved counts as not signed in
    public int ApiLogin(string errorCaller)
    {
      string userName = reg.Reg_ReadValue(RegistryHive.CurrentUser, RegistryView.Default, EmailClient.travelKey, "UserName", errorCaller + "->ApiLogin(1)") as string;
      byte[] passWord = reg.Reg_ReadValue(RegistryHive.CurrentUser, RegistryView.Default, EmailClient.travelKey, "PassWord", errorCaller + "->ApiLogin(2)") as byte[];
      // A missing user name or password gives -1, the same code Login gives for wrong credentials.
      if (userName == null || passWord == null)
        return -1;
      // Unprotect works only for the Windows user who saved the password. This assumes the
      // application's main window is a MainWindow.
      return Login((Application.Current.MainWindow as MainWindow).webApi, userName, Encoding.UTF8.GetString(ProtectedData.Unprotect(passWord, null, DataProtectionScope.CurrentUser)), errorCaller + "->ApiLogin(3)");
    }

    // the login window sets MainWindow's logonRC, which stays -1 unless a sign-in succeeds
    public void ShowLoginScreen()
    {
      (Application.Current.MainWindow as MainWindow).logonRC = -1;
      new DlgLogin().ShowDialog();
    }

    // 0 signed in (the credentials are saved, the password protected for this Windows user), -1 wrong credentials, -2 no internet, -4 any other failure
    public int Login(WebApi webApi, string userName, string passWord, string errorCaller)
    {
      string reply = webApi.WebLogin(userName, passWord, errorCaller);
      // "NO INTERNET" is checked before the "ERROR" prefix. Any other reply that is not exactly
      // "OK" counts as wrong credentials.
      if (reply == "NO INTERNET")
        return -2;
      if (reply.StartsWith("ERROR"))
        return -4;
      if (reply != "OK")
        return -1;
      // Credentials are saved only after "OK", so a failed sign-in leaves earlier saved ones in
      // place.
      reg.Reg_WriteValue(RegistryHive.CurrentUser, RegistryView.Default, EmailClient.travelKey, "UserName", userName, RegistryValueKind.String, errorCaller + "->Login(1)");
      reg.Reg_WriteValue(RegistryHive.CurrentUser, RegistryView.Default, EmailClient.travelKey, "PassWord", ProtectedData.Protect(Encoding.UTF8.GetBytes(passWord), null, DataProtectionScope.CurrentUser), RegistryValueKind.Binary, errorCaller + "->Login(2)");
      return 0;
    }
  }
}
