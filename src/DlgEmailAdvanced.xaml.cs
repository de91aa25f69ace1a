/*
 * Dialog that lists the active mail client's accounts and writes edited outgoing servers back. On
 * load it sets a title in the current language and asks EmailClient for the saved client. If no
 * client is saved, it shows a message and closes. Otherwise it creates the client class and fills
 * the EmailAccountsVM in DataContext. The shared ec has to be filled by GetActiveEmailClient
 * before GetActiveECClass and GetEmailAccounts run, because both read clientName, clientVersion
 * and fullKeyOutlook from it. Closing returns to the main window.
 */
using System.ComponentModel;
using System.Windows;

namespace EmailManager
{
    public partial class DlgEmailAdvanced
    {
        /// <summary>
        /// Typed dynamic, so GetECValue and SetECValue are resolved at run time on whatever class
        /// GetActiveECClass created.
        /// </summary>
        private dynamic actClient;
        private EmailClient ec = new EmailClient();

        public DlgEmailAdvanced()
        {
            InitializeComponent();
            Loaded += DlgEmailAdvanced_Loaded;
        }

        private void DlgEmailAdvanced_Loaded(object sender, RoutedEventArgs e)
        {
            // Title of the Window
            if (App.lang == "nl")
                Title = "Geavanceerde e-mail instellingen";
            else if (App.lang == "de")
                Title = "Erweiterte E-Mail-Einstellungen";
            else if (App.lang == "fr")
                Title = "Paramètres de messagerie avancés";
            else if (App.lang == "se")
                Title = "Avancerade e-postinställningar";
            else
                Title = "Advanced email settings";

            Activate();

            // False when ClientName or ClientVersion is missing from the registry. The return
            // after Close keeps the remaining steps from running on empty client fields.
            if (!ec.GetActiveEmailClient("DlgEmailAdvanced_Loaded"))
            {
                MessageBox.Show(Application.Current.FindResource("geenSoftware").ToString());
                Close();
                return;
            }
            actClient = ec.GetActiveECClass("DlgEmailAdvanced");
            ec.GetEmailAccounts((EmailAccountsVM)DataContext, actClient, "DlgEmailAdvanced_Loaded");
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            App.BackToMain();
        }
        private void Annuleren_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        // writes each changed server into the e-mail client
        private void Opslaan_OnClick(object sender, RoutedEventArgs e)
        {
            foreach (var account in ((EmailAccountsVM)DataContext).emailAccounts)
            {
                // Out_ServerOrig holds the server read at load, so only edited accounts are
                // written. For example, "smtp.a" changed to "smtp.b" is saved, and an untouched
                // account is skipped.
                if (account.Out_Server != account.Out_ServerOrig)
                    actClient.SetECValue(ec.clientVersion, ec.fullKeyOutlook + "\\" + account.SubKey, "Out_Server", account.Out_Server, "DlgEmailAdvanced->Opslaan_OnClick(1)");
            }
            Close();
        }
    }
}
