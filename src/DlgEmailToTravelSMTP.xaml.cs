/*
 * Dialog that switches the checked accounts of the active client to the travel SMTP server.
 * Loading works the same way as in the advanced dialog: it sets a localized title, reads the saved
 * client, and fills the account list, or it closes when no client is saved. On change, it requires
 * at least one checked account and calls ChangeEmail for each one. ChangeEmail backs up the old
 * server under the travel key before switching. Every checked account is attempted, and one
 * summary message reports success or a general error.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace EmailManager
{
    public partial class DlgEmailToTravelSMTP
    {
        private dynamic actClient;
        private EmailClient ec = new EmailClient();

        public DlgEmailToTravelSMTP()
        {
            InitializeComponent();
            Loaded += DlgEmailToTravelSMTP_Loaded;
        }

        private void DlgEmailToTravelSMTP_Loaded(object sender, RoutedEventArgs e)
        {
            // Title of the Window
            if (App.lang == "nl")
                Title = "SMTP server wijzigen";
            else if (App.lang == "de")
                Title = "SMTP-Server ändern";
            else if (App.lang == "fr")
                Title = "Changer le serveur SMTP";
            else if (App.lang == "se")
                Title = "Byt SMTP-server";
            else
                Title = "Change SMTP server";

            Activate();

            if (!ec.GetActiveEmailClient("DlgEmailToTravelSMTP_Loaded"))
            {
                MessageBox.Show(Application.Current.FindResource("geenSoftware").ToString());
                Close();
                return;
            }
            actClient = ec.GetActiveECClass("DlgEmailToTravelSMTP");
            ec.GetEmailAccounts((EmailAccountsVM)DataContext, actClient, "DlgEmailToTravelSMTP_Loaded");
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            App.BackToMain();
        }
        private void Annuleren_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Wijzigen_OnClick(object sender, RoutedEventArgs e)
        {
            // ToList takes one snapshot, so the count check and the loop see the same accounts.
            var accounts = ((EmailAccountsVM)DataContext).emailAccounts.Where(account => account.IsChecked).ToList();
            if (accounts.Count == 0)
            {
                MessageBox.Show(Application.Current.FindResource("selectMin1").ToString());
                return;
            }

            // Once set, it stays set. For example, with three accounts where the second returns
            // -1, all three are still tried and the error message is shown.
            bool failed = false;
            foreach (var account in accounts)
            {
                // Each account gets its own backup key: fullKeyTravel plus SubKey, which is
                // travelKey\clientName\clientVersion\SubKey.
                if (ec.ChangeEmail(actClient, ec.clientVersion, ec.fullKeyOutlook + "\\" + account.SubKey, ec.fullKeyTravel + "\\" + account.SubKey, "DlgEmailToTravelSMTP->Wijzigen_OnClick(1)") != 0)
                    failed = true;
            }
            MessageBox.Show(Application.Current.FindResource(failed ? "errorOnbekend" : "gewijzigd").ToString());
            Close();
        }
    }
}
