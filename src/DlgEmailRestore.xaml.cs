/*
 * Lets the user choose email accounts of the active email client and copy their SMTP server
 * setting back from a backup registry key into the client's account key. On load it sets a
 * localized title, asks EmailClient for the active client (showing a message and closing when none
 * is found), gets the client object and fills the account list from the registry. Restoring calls
 * RestoreEmail for each checked account, merges the return codes into flags and shows one message,
 * opening the advanced dialog when a backup is missing or belongs to another installation. The
 * backToMain flag decides whether closing brings the main "E-mail Manager" window back.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using Microsoft.Win32;

namespace EmailManager
{
    public partial class DlgEmailRestore
    {

        // SW_SHOWNORMAL = 1: Activates and displays a window. If the window is minimized or
        // maximized, the system restores it to its original size and position. An application should specify this flag when displaying
        // the window for the first time.
        private const int SW_SHOWNORMAL = 1;

        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        [DllImport("User32.dll")]
        static extern bool SetForegroundWindow(IntPtr hWnd);
        [DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        #region Data

        /// <summary>
        /// View model taken from DataContext; its emailAccounts list holds the rows shown and
        /// checked in the dialog.
        /// </summary>
        private EmailAccountsVM bvmRoot;
        #endregion

        /// <summary>
        /// Stays true unless this window hands over to another dialog; Window_Closing reads it to
        /// decide whether to restore the main window.
        /// </summary>
        private bool backToMain = true;
        /// <summary>
        /// Client-specific object from GetActiveECClass, called late-bound for GetECValue and
        /// passed on to RestoreEmail.
        /// </summary>
        private dynamic actClient;
        /// <summary>
        /// Supplies clientVersion, fullKeyOutlook and fullKeyTravel, which the list and the restore
        /// build their registry paths from.
        /// </summary>
        private EmailClient ec = new EmailClient();

        public DlgEmailRestore()
        {
            InitializeComponent();
            Loaded += DlgEmailRestore_Loaded;

        }

        private void DlgEmailRestore_Loaded(object sender, RoutedEventArgs e)
        {
            // Title of the Window
            if (App.lang == "nl")
                Title = "SMTP instellingen terugzetten";
            else if (App.lang == "de")
                Title = "E-Mail-Einstellungen wiederherstellen";
            else if (App.lang == "fr")
                Title = "Restaurer les paramètres de messagerie";
            else if (App.lang == "se")
                Title = "Återställ e-postinställningar";
            else
                Title = "Restore email settings";

            Activate();

            if (!ec.GetActiveEmailClient("DlgEmailToTravelSMTP_Loaded")) // reads ClientName, clientversion & Full keyname
            {
                MessageBox.Show(Application.Current.FindResource("geenSoftware").ToString());
                Close();
            }

            actClient = ec.GetActiveECClass("DlgEmailRestore");

            PopulateEmailAccounts();
        }


        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // FindWindow matches on the window title only; when no window has that title the
            // handle is zero and nothing is shown.
            if (backToMain)
            {
                // Get windows Handle from App Name
                var handle = FindWindow(null, "E-mail Manager");

                // Verify that App is a running process.
                if (handle != IntPtr.Zero)
                {
                    //To restore and activate the window
                    ShowWindow(handle, SW_SHOWNORMAL);
                }

            }
        }
        private void Annuleren_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void Geavanceerd_OnClick(object sender, RoutedEventArgs e)
        {
            DlgEmailAdvanced dlgEA = new DlgEmailAdvanced();
            dlgEA.Show();
            // Clearing the flag before Close keeps Window_Closing from bringing the main window
            // forward while the advanced dialog takes over.
            backToMain = false;
            Close();
        }

        private void Terugzetten_OnClick(object sender, RoutedEventArgs e)
        {
            bool isChecked = false;

            bvmRoot = (EmailAccountsVM)DataContext;

            bool restored = false;
            bool otherInstallation = false;
            bool noBackup = false;
            bool toAdvanced = false;

            // Every checked account is restored on its own; the flags only record whether any
            // account reached each outcome, so mixed results are merged.
            for (int i = 0; i < bvmRoot.emailAccounts.Count; i++)
            {
                if (bvmRoot.emailAccounts[i].IsChecked)
                {
                    isChecked = true;
                    int rc = ec.RestoreEmail(actClient, ec.clientVersion, ec.fullKeyOutlook + "\\" + bvmRoot.emailAccounts[i].SubKey, ec.fullKeyTravel + "\\" + bvmRoot.emailAccounts[i].SubKey, "DlgEmailRestore->Terugzetten_OnClick(1)");
                    // Codes other than 0, -1 and -2 set no flag. With two checked accounts
                    // returning 0 and -2, both restored and noBackup are set, so neither warning
                    // branch runs and the success message is shown.
                    if (rc == 0)                 // Read from backup and write to Outlook successfully
                        restored = true;

                    else if (rc == -1)           // Different SMTP installation in backup from Outlook
                        otherInstallation = true;
                    else if (rc == -2)           // No backup
                        noBackup = true;
                }
            }

            if (!isChecked)
            {
                MessageBox.Show(Application.Current.FindResource("selectMin1").ToString());
                return;
            }

            // The no-backup message needs every checked account to lack a backup; a backup from
            // another installation wins over all other outcomes.
            if (noBackup && !restored && !otherInstallation)
            {
                MessageBox.Show(Application.Current.FindResource("geenBackup").ToString().Replace("NEWLINE", "\n"));
                toAdvanced = true;
            }
            else if (otherInstallation)
            {
                MessageBox.Show(Application.Current.FindResource("errorOnbekendInst").ToString());
                toAdvanced = true;
            }
            else
            {
                MessageBox.Show(Application.Current.FindResource("teruggezet").ToString().Replace("NEWLINE", "\n"));
            }

            if (toAdvanced)
            {
                DlgEmailAdvanced dlgEA = new DlgEmailAdvanced();
                dlgEA.Show();
                backToMain = false;
            }

            // After a valid selection the window always closes; backToMain is still true unless
            // the advanced dialog was opened, so the main window comes back.
            Close();
        }



        private void PopulateEmailAccounts()
        {
            // Without a client key there are no accounts to list and the view model stays empty.
            if (ec.fullKeyOutlook == "")
                return;

            bvmRoot = (EmailAccountsVM)DataContext;

            WindowsRegistry outReg = new WindowsRegistry();

            // Each subkey of the client key is one account; subkeys with an empty Email value are
            // skipped.
            foreach (var name in outReg.Reg_IterateSubKeys(RegistryHive.CurrentUser, RegistryView.Default, ec.fullKeyOutlook))
            {
                string fullKeyName = ec.fullKeyOutlook + "\\" + name;
                string Email = actClient.GetECValue(ec.clientVersion, fullKeyName, "Email", "DlgEmailRestore->PopulateEmailAccounts(1)");

                if (Email != "")
                {
                    string Out_Server = actClient.GetECValue(ec.clientVersion, fullKeyName, "Out_Server", "DlgEmailRestore->PopulateEmailAccounts(2)");
                    string Color = "Gray";
                    bool IsEnabled = false;
                    bool IsChecked = false;
                    string Out_ServerOrig = "geen backup gevonden...";

                    // The backup sits under the same subkey name in the backup key, stored as
                    // UTF-16 bytes whose trailing null characters are trimmed. Without it the row
                    // stays gray, disabled, unchecked and shows the placeholder text.
                    object valueObject = outReg.Reg_ReadValue(RegistryHive.CurrentUser, RegistryView.Default, ec.fullKeyTravel + "\\" + name, "SMTP Server", "DlgEmailRestore->PopulateEmailAccounts(5)");
                    if (valueObject != null)
                    {
                        Out_ServerOrig = Encoding.Unicode.GetString((byte[])valueObject).TrimEnd('\0');
                        Color = "Black";
                        IsEnabled = true;
                        IsChecked = true;
                    }
                    // SubKey is kept so Terugzetten_OnClick can rebuild both the client and the
                    // backup key path for this account.
                    bvmRoot.emailAccounts.Add(new EmailAccountsVM.Item
                    {
                        Email = Email,
                        Out_Server = Out_Server,
                        Out_ServerOrig = Out_ServerOrig,
                        FullKeyOutlook = ec.fullKeyOutlook,
                        FullKeyTravel = ec.fullKeyTravel,
                        SubKey = name,
                        IsChecked = IsChecked,
                        Color = Color,
                        IsEnabled = IsEnabled
                    });
                }
            }
        }
    }
}
