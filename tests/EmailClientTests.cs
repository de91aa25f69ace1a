/*
 * Tests EmailClient against an Outlook setup built in HKCU. The constructor runs before each test,
 * because xUnit makes a new instance per test. It wipes the travel key, the Office tree and the
 * messaging profiles, then rebuilds them: Outlook 16.0 with default profile "Outlook" and two
 * accounts, a bare 14.0 key, a Common key, and messaging default profile "Oud". Account values are
 * written the way Outlook stores them, so the tests read them back through the class that
 * GetActiveECClass returns. Each test calls FindEmailClient before GetActiveEmailClient, which is
 * the order ActiveClient keeps.
 */
using System.Linq;
using System.Text;
using EmailManager;
using Microsoft.Win32;
using Xunit;

namespace EmailManager.Tests
{
    // an Outlook 16.0 profile with two accounts and an Outlook 14.0, made in HKCU (under Mono: files in ~/.mono/registry)
    public class EmailClientTests
    {
        const string outlook16 = @"Software\Microsoft\Office\16.0\Outlook";
        /// <summary>
        /// For 16.0 the tests expect the accounts under Profiles\&lt;DefaultProfile&gt;\&lt;this
        /// key&gt;. For 14.0 they expect the same last key under the messaging subsystem's default
        /// profile instead.
        /// </summary>
        const string accounts16 = outlook16 + @"\Profiles\Outlook\9375CFF0413111d3B88A00104B2A6676";
        const string messaging = @"Software\Microsoft\Windows NT\CurrentVersion\Windows Messaging Subsystem\Profiles";
        EmailClient ec = new EmailClient();

        public EmailClientTests()
        {
            // Passing false lets DeleteSubKeyTree skip keys that don't exist, so the first run
            // works on an empty registry. Deleting the travel key removes any active client or
            // backups that an earlier test saved.
            foreach (string key in new[] { EmailClient.travelKey, @"Software\Microsoft\Office", messaging })
                Registry.CurrentUser.DeleteSubKeyTree(key, false);
            Registry.CurrentUser.CreateSubKey(outlook16).SetValue("DefaultProfile", "Outlook");
            // 14.0 gets no profile or accounts, only its key, yet the tests still expect it to be
            // found as an installed version.
            Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Office\14.0\Outlook");
            // Common sits beside the version keys, and the version assertion below expects it not
            // to be listed.
            Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Office\Common");
            Registry.CurrentUser.CreateSubKey(messaging).SetValue("DefaultProfile", "Oud");
            SetBinary(accounts16 + @"\00000001", "Email", "jan@example.nl");
            SetBinary(accounts16 + @"\00000001", "SMTP Server", "smtp.provider.nl");
            SetBinary(accounts16 + @"\00000002", "Email", "piet@example.nl");
            SetBinary(accounts16 + @"\00000002", "SMTP Server", "mail.example.nl");
        }

        /// <summary>
        /// Uses the same encoding as Outlook.SetECValue: UTF-16 plus a closing NUL, so "a" becomes
        /// the bytes 61 00 00 00 and GetECValue trims it back to "a".
        /// </summary>
        static void SetBinary(string key, string name, string value)
        {
            Registry.CurrentUser.CreateSubKey(key).SetValue(name, Encoding.Unicode.GetBytes(value + "\0"), RegistryValueKind.Binary);
        }

        /// <summary>
        /// Returned as dynamic; the tests call GetECValue and SetECValue on it with Outlook's
        /// signatures.
        /// </summary>
        dynamic ActiveClient()
        {
            ec.FindEmailClient("test");
            Assert.True(ec.GetActiveEmailClient("test"));
            return ec.GetActiveECClass("test");
        }

        [Fact]
        public void FindEmailClient_ReplacesAGoneClientByTheNewest()
        {
            // No 12.0 key exists, so the test expects the saved choice to give way to the newest
            // version found, 16.0, with accounts16 as its accounts key.
            ec.SaveActiveEmailClient("Outlook", "12.0", "test");
            var clients = ec.FindEmailClient("test");
            Assert.Equal(new[] { "14.0", "16.0" }, clients.emailClients.Select(client => client.Version).OrderBy(version => version));
            Assert.True(ec.GetActiveEmailClient("test"));
            Assert.Equal(accounts16, ec.fullKeyOutlook);
        }

        [Fact]
        public void ClientSavedBySettings_IsKeptAndRead()
        {
            // 14.0 exists, so the saved choice stays, and its accounts key is taken from the "Oud"
            // messaging profile.
            ec.SaveActiveEmailClient("Outlook", "14.0", "test");
            ec.FindEmailClient("test");
            Assert.True(ec.GetActiveEmailClient("test"));
            Assert.Equal("14.0", ec.clientVersion);
            Assert.Equal(messaging + @"\Oud\9375CFF0413111d3B88A00104B2A6676", ec.fullKeyOutlook);
        }

        [Fact]
        public void RestoreEmail_WithoutBackupOrFromAnotherInstallation_LeavesOutlook()
        {
            dynamic outlook = ActiveClient();
            string account = ec.fullKeyOutlook + @"\00000001", backup = ec.fullKeyTravel + @"\00000001";
            // No backup key yet gives -2. A backup holding only an SMTP Server value gives -1 and
            // leaves Outlook's server as it was.
            Assert.Equal(-2, ec.RestoreEmail(outlook, ec.clientVersion, account, backup, "test"));
            SetBinary(backup, "SMTP Server", "smtp.old.nl");
            Assert.Equal(-1, ec.RestoreEmail(outlook, ec.clientVersion, account, backup, "test"));
            Assert.Equal("smtp.provider.nl", outlook.GetECValue(ec.clientVersion, account, "Out_Server", "test"));
        }

        [Fact]
        public void ChangeEmail_TwiceThenRestore_GivesTheOriginalBack()
        {
            dynamic outlook = ActiveClient();
            string account = ec.fullKeyOutlook + @"\00000002", backup = ec.fullKeyTravel + @"\00000002";
            Assert.Equal(0, ec.ChangeEmail(outlook, ec.clientVersion, account, backup, "test"));
            // A second change still returns 0. The restore below must give back mail.example.nl,
            // so the backup from the first change has to survive it.
            Assert.Equal(0, ec.ChangeEmail(outlook, ec.clientVersion, account, backup, "test"));
            Assert.Equal("smtp.portal.example", outlook.GetECValue(ec.clientVersion, account, "Out_Server", "test"));
            Assert.Equal(0, ec.RestoreEmail(outlook, ec.clientVersion, account, backup, "test"));
            Assert.Equal("mail.example.nl", outlook.GetECValue(ec.clientVersion, account, "Out_Server", "test"));
            // The backup is consumed by the restore, so a second restore finds none.
            Assert.Equal(-2, ec.RestoreEmail(outlook, ec.clientVersion, account, backup, "test"));
        }

        [Fact]
        public void ServerSavedByAdvanced_IsWhatTheListingsRead()
        {
            dynamic outlook = ActiveClient();
            // "Out_Server" is stored as "SMTP Server", the value the account listing reads.
            outlook.SetECValue(ec.clientVersion, ec.fullKeyOutlook + @"\00000002", "Out_Server", "smtp.hand.nl", "test");
            var accounts = new EmailAccountsVM();
            ec.GetEmailAccounts(accounts, outlook, "test");
            // Sorted, since the listing order is not part of what is tested.
            Assert.Equal(new[] { "jan@example.nl smtp.provider.nl", "piet@example.nl smtp.hand.nl" }, accounts.emailAccounts.Select(item => item.Email + " " + item.Out_Server).OrderBy(line => line));
        }
    }
}
