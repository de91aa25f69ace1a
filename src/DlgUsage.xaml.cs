/*
 * Dialog that shows the signed-in account's usage. It fetches /api/usage.php from the configured
 * portal through the main window's webApi and adds each non-empty line of the reply as a month row
 * to VerbruikVM.mijnVerbruik. A reply that starts with "ERROR" shows a general error message and
 * leaves the list empty.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Windows;

namespace EmailManager
{
    public partial class DlgUsage
    {
        public DlgUsage()
        {
            InitializeComponent();
            Loaded += DlgUsage_Loaded;
        }

        private void DlgUsage_Loaded(object sender, RoutedEventArgs e)
        {
            // Title of the Window
            if (App.lang == "nl")
                Title = "Verbruik";
            else if (App.lang == "de")
                Title = "Verbrauch";
            else if (App.lang == "fr")
                Title = "Consommation";
            else if (App.lang == "se")
                Title = "Förbrukning";
            else
                Title = "Usage";

            Activate();

            // the usage page of the signed-in account, one line a month
            var window = Application.Current.MainWindow as MainWindow;
            // The base address comes from the "portal" appSetting, and the GET request is sent
            // with no body.
            string reply = window.webApi.WebGetPage(ConfigurationManager.AppSettings["portal"] + "/api/usage.php", null, "GET", "DlgUsage_Loaded");
            if (reply.StartsWith("ERROR"))
            {
                MessageBox.Show(Application.Current.FindResource("errorOnbekend").ToString());
                return;
            }
            // Splitting on both CR and LF, with empty entries removed, handles CRLF line ends. For
            // example, "Jan\r\nFeb\r\n" yields the two rows "Jan" and "Feb".
            foreach (string maand in reply.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                ((VerbruikVM)DataContext).mijnVerbruik.Add(new VerbruikVM.Periode { Maand = maand });
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            App.BackToMain();
        }
        private void Sluiten_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
