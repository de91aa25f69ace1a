/*
 * Tests TravelCredentials and WebApi over HTTP against the portal that Portal.Program.Start runs
 * in-process at the "portal" app setting. Each using block disposes the listener, which stops it,
 * so the next test starts a fresh one. Parallel runs are turned off because the tests share HKCU
 * keys and one URL.
 */
using System.Configuration;
using System.Security.Cryptography;
using System.Text;
using EmailManager;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EmailManager.Tests
{
    // through WebApi against the portal stand-in in stubs/Portal, at the test's portal setting
    public class PortalTests
    {
        /// <summary>
        /// Has no trailing slash. The "/" is added for the HttpListener prefix, which must end with
        /// one.
        /// </summary>
        static readonly string portal = ConfigurationManager.AppSettings["portal"];

        [Fact]
        public void Login_SignsInAndSavesOnlyTheRightAccount()
        {
            Registry.CurrentUser.DeleteSubKeyTree(EmailClient.travelKey, false);
            using (Portal.Program.Start(portal + "/", "demo", "demo123"))
            {
                var travel = new TravelCredentials();
                Assert.Equal(-1, travel.Login(new WebApi(), "demo", "wrong", "test"));
                // A rejected login writes nothing; not even the travel key is created.
                Assert.Null(Registry.CurrentUser.OpenSubKey(EmailClient.travelKey));
                Assert.Equal(0, travel.Login(new WebApi(), "demo", "demo123", "test"));
                var saved = (byte[])Registry.CurrentUser.OpenSubKey(EmailClient.travelKey).GetValue("PassWord");
                Assert.Equal("demo123", Encoding.UTF8.GetString(ProtectedData.Unprotect(saved, null, DataProtectionScope.CurrentUser)));
            }
        }

        [Fact]
        public void WebLogin_WithoutPortal_IsNoInternet()
        {
            // No listener runs here, so WebLogin reports "NO INTERNET" and Login maps that to -2.
            Assert.Equal("NO INTERNET", new WebApi().WebLogin("demo", "demo123", "test"));
            Assert.Equal(-2, new TravelCredentials().Login(new WebApi(), "demo", "demo123", "test"));
        }

        [Fact]
        public void Usage_OnlyForTheSignedInSession()
        {
            using (Portal.Program.Start(portal + "/", "demo", "demo123"))
            {
                var webApi = new WebApi();
                // The portal answers 403 without a session, which the test expects WebGetPage to
                // return as text starting with "ERROR".
                Assert.StartsWith("ERROR", webApi.WebGetPage(portal + "/api/usage.php", null, "GET", "test"));
                Assert.Equal("OK", webApi.WebLogin("demo", "demo123", "test"));
                // This succeeds only if the same WebApi instance sends back the session cookie
                // that the login set.
                Assert.Equal("2026-10: 31 e-mails\n2026-11: 12 e-mails", webApi.WebGetPage(portal + "/api/usage.php", null, "GET", "test"));
                Assert.Equal("OK", webApi.WebLogout("test"));
                // Logout removed the session on the portal, so the cookie no longer grants usage.
                Assert.StartsWith("ERROR", webApi.WebGetPage(portal + "/api/usage.php", null, "GET", "test"));
            }
        }
    }
}
