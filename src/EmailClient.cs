/*
 * Finds installed Outlook versions, keeps the chosen client in the registry under travelKey, and
 * reads, switches and restores the SMTP server of each account. FindEmailClient and
 * SaveActiveEmailClient manage that choice. GetActiveEmailClient loads it into the public fields
 * that GetActiveECClass, GetEmailAccounts and the dialogs read, so it has to be called first.
 * Account values are read and written through a dynamic client object whose class name equals
 * clientName. ChangeEmail copies Outlook's raw "SMTP Server" value to a key under travelKey before
 * switching, and RestoreEmail writes it back and deletes that key.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Text;
using Microsoft.Win32;

namespace EmailManager
{
  public class EmailClient
  {
    public const string travelKey = @"Software\Travel SMTP";
    const string officeKey = @"Software\Microsoft\Office";

    public string clientName;
    public string clientVersion;
    /// <summary>
    /// GetEmailAccounts treats "" as no profile; the field keeps "" when no DefaultProfile is
    /// found.
    /// </summary>
    public string fullKeyOutlook = "";
    public string fullKeyTravel;

    WindowsRegistry reg = new WindowsRegistry();
    ErrorHandler eh = new ErrorHandler();

    // every installed Outlook, one for each Office version key; the newest becomes active when none (still) is
    public EmailClientsVM FindEmailClient(string errorCaller)
    {
      EmailClientsVM clients = new EmailClientsVM();
      string newest = null;
      decimal newestVersion = 0;
      foreach (string version in reg.Reg_IterateSubKeys(RegistryHive.CurrentUser, RegistryView.Default, officeKey))
      {
        // Invariant culture makes "16.0" parse the same in every locale. Non-numeric keys, and
        // versions without an Outlook subkey, are skipped.
        if (!decimal.TryParse(version, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal ver)
          || !reg.Reg_IterateSubKeys(RegistryHive.CurrentUser, RegistryView.Default, officeKey + "\\" + version).Contains("Outlook", StringComparer.OrdinalIgnoreCase))
          continue;
        clients.emailClients.Add(new EmailClientsVM.Item { Client = "Outlook", Version = version, Label = "Outlook " + version });
        // The comparison is numeric, so "16.0" beats "15.0". With both installed, both are listed
        // and "16.0" is the newest.
        if (ver > newestVersion)
        {
          newestVersion = ver;
          newest = version;
        }
      }
      string activeName = reg.Reg_ReadValue(RegistryHive.CurrentUser, RegistryView.Default, travelKey, "ClientName", errorCaller + "->FindEmailClient(1)") as string;
      string activeVersion = reg.Reg_ReadValue(RegistryHive.CurrentUser, RegistryView.Default, travelKey, "ClientVersion", errorCaller + "->FindEmailClient(2)") as string;
      // When the saved pair matches no listed client, for example a saved "15.0" that is no longer
      // installed, the newest version is saved instead. When no Outlook is found, nothing is
      // written.
      if (newest != null && !clients.emailClients.Any(c => c.Client == activeName && c.Version == activeVersion))
        SaveActiveEmailClient("Outlook", newest, errorCaller + "->FindEmailClient(3)");
      return clients;
    }

    public void SaveActiveEmailClient(string client, string version, string errorCaller)
    {
      reg.Reg_WriteValue(RegistryHive.CurrentUser, RegistryView.Default, travelKey, "ClientName", client, RegistryValueKind.String, errorCaller);
      reg.Reg_WriteValue(RegistryHive.CurrentUser, RegistryView.Default, travelKey, "ClientVersion", version, RegistryValueKind.String, errorCaller);
    }

    // reads the saved client and the account key of Outlook's default profile
    public bool GetActiveEmailClient(string errorCaller)
    {
      clientName = reg.Reg_ReadValue(RegistryHive.CurrentUser, RegistryView.Default, travelKey, "ClientName", errorCaller + "->GetActiveEmailClient(1)") as string;
      clientVersion = reg.Reg_ReadValue(RegistryHive.CurrentUser, RegistryView.Default, travelKey, "ClientVersion", errorCaller + "->GetActiveEmailClient(2)") as string;
      if (clientName == null || clientVersion == null)
        return false;

      // Outlook 2013 (15.0) and newer keep their profiles under their own key
      string outlookKey = officeKey + "\\" + clientVersion + @"\Outlook";
      // For example, "16.0" gives 16, which is at least 15, so profiles are read under
      // Office\16.0\Outlook\Profiles, while "14.0" uses the Windows Messaging Subsystem key.
      bool ownProfiles = decimal.Parse(clientVersion, CultureInfo.InvariantCulture) >= 15;
      string profilesKey = ownProfiles ? outlookKey + @"\Profiles" : @"Software\Microsoft\Windows NT\CurrentVersion\Windows Messaging Subsystem\Profiles";
      // Newer versions keep DefaultProfile on the Outlook key; older ones keep it on the Profiles
      // key itself.
      string profile = reg.Reg_ReadValue(RegistryHive.CurrentUser, RegistryView.Default, ownProfiles ? outlookKey : profilesKey, "DefaultProfile", errorCaller + "->GetActiveEmailClient(3)") as string;
      if (profile != null)
        fullKeyOutlook = profilesKey + "\\" + profile + @"\9375CFF0413111d3B88A00104B2A6676";
      // Set even when no profile was found, so backups still have a key path.
      fullKeyTravel = travelKey + "\\" + clientName + "\\" + clientVersion;
      return true;
    }

    public dynamic GetActiveECClass(string errorCaller)
    {
      try
      {
        // Builds the type from clientName, for example "Outlook" gives EmailManager.Outlook. An
        // unknown name throws and is logged, and the method then returns null.
        return Activator.CreateInstance(Type.GetType("EmailManager." + clientName, true));
      }
      catch (Exception ex)
      {
        eh.ErrorLog(errorCaller + "->GetActiveECClass(1)", null, ex);
        return null;
      }
    }

    // adds the accounts of the active client, with their current SMTP server
    public void GetEmailAccounts(EmailAccountsVM accounts, dynamic actClient, string errorCaller)
    {
      // Without a default profile there is no account key, so no accounts are added.
      if (fullKeyOutlook == "")
        return;
      foreach (string subKey in reg.Reg_IterateSubKeys(RegistryHive.CurrentUser, RegistryView.Default, fullKeyOutlook))
      {
        string email = actClient.GetECValue(clientVersion, fullKeyOutlook + "\\" + subKey, "Email", errorCaller + "->GetEmailAccounts(1)");
        // Subkeys without an Email value return "" and are skipped.
        if (email == "")
          continue;
        string server = actClient.GetECValue(clientVersion, fullKeyOutlook + "\\" + subKey, "Out_Server", errorCaller + "->GetEmailAccounts(2)");
        accounts.emailAccounts.Add(new EmailAccountsVM.Item { Email = email, Out_Server = server, Out_ServerOrig = server, FullKeyOutlook = fullKeyOutlook, FullKeyTravel = fullKeyTravel, SubKey = subKey, Color = "Black", IsEnabled = true });
      }
    }

    // backs up Outlook's "SMTP Server" as it is, then switches the account to the travel server;
    // an account already on the travel server keeps the backup it has. -1: nothing could be backed up
    public int ChangeEmail(dynamic actClient, string clientVersion, string outlookAccountKey, string travelAccountKey, string errorCaller)
    {
      string smtpServer = ConfigurationManager.AppSettings["smtpServer"];
      // An account already on the travel server returns 0 without touching its backup, so an
      // earlier backup is not overwritten with the travel server itself.
      if (actClient.GetECValue(clientVersion, outlookAccountKey, "Out_Server", errorCaller + "->ChangeEmail(1)") == smtpServer)
        return 0;
      // Read straight from the registry rather than through actClient, so the raw value is copied
      // unchanged as binary.
      object original = reg.Reg_ReadValue(RegistryHive.CurrentUser, RegistryView.Default, outlookAccountKey, "SMTP Server", errorCaller + "->ChangeEmail(2)");
      // Short-circuits: a missing original returns -1 without writing anything. A failed backup
      // write also returns -1 before the server is switched.
      if (original == null || !reg.Reg_WriteValue(RegistryHive.CurrentUser, RegistryView.Default, travelAccountKey, "SMTP Server", original, RegistryValueKind.Binary, errorCaller + "->ChangeEmail(3)"))
        return -1;
      actClient.SetECValue(clientVersion, outlookAccountKey, "Out_Server", smtpServer, errorCaller + "->ChangeEmail(4)");
      return 0;
    }

    // 0: backup written back to Outlook and removed; -1: Outlook is no longer on the travel server; -2: no backup
    public int RestoreEmail(dynamic actClient, string clientVersion, string outlookAccountKey, string travelAccountKey, string errorCaller)
    {
      object backup = reg.Reg_ReadValue(RegistryHive.CurrentUser, RegistryView.Default, travelAccountKey, "SMTP Server", errorCaller + "->RestoreEmail(1)");
      if (backup == null)
        return -2;
      // If the server was changed away from the travel server afterwards, the backup is kept and
      // nothing is written.
      if (actClient.GetECValue(clientVersion, outlookAccountKey, "Out_Server", errorCaller + "->RestoreEmail(2)") != ConfigurationManager.AppSettings["smtpServer"])
        return -1;
      // The backup is decoded from UTF-16 with its trailing NULs trimmed; SetECValue encodes it
      // again.
      actClient.SetECValue(clientVersion, outlookAccountKey, "Out_Server", Encoding.Unicode.GetString((byte[])backup).TrimEnd('\0'), errorCaller + "->RestoreEmail(3)");
      // Deleting the account's whole backup key lets a later ChangeEmail make a fresh backup.
      reg.Reg_DeleteKey(RegistryHive.CurrentUser, RegistryView.Default, travelAccountKey, errorCaller + "->RestoreEmail(4)");
      return 0;
    }
  }
}
