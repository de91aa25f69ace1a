/*
 * Settings dialog for the interface language and the active mail client. On load it fills the
 * language combo with five fixed codes and selects App.lang. It then lists the installed Outlook
 * versions from FindEmailClient and selects the saved one. FindEmailClient may itself save the
 * newest version as active, so GetActiveEmailClient runs after it to read what is saved now. OK
 * stores the language in App.lang and in the registry value "Language" under travelKey. It also
 * saves the chosen client, but only when one is selected.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Microsoft.Win32;

namespace EmailManager
{
    public partial class DlgSettings
    {
        private LanguageVM languages = new LanguageVM();
        private EmailClient ec = new EmailClient();

        public DlgSettings()
        {
            InitializeComponent();
            Loaded += DlgSettings_Loaded;
        }

        private void DlgSettings_Loaded(object sender, RoutedEventArgs e)
        {
            // Title of the Window
            if (App.lang == "nl")
                Title = "Instellingen";
            else if (App.lang == "de")
                Title = "Einstellungen";
            else if (App.lang == "fr")
                Title = "Paramètres";
            else if (App.lang == "se")
                Title = "Inställningar";
            else
                Title = "Settings";

            Activate();

            languages.language.Add(new LanguageVM.Item { Lang = "nl", FullLang = "Nederlands" });
            languages.language.Add(new LanguageVM.Item { Lang = "en", FullLang = "English" });
            languages.language.Add(new LanguageVM.Item { Lang = "de", FullLang = "Deutsch" });
            languages.language.Add(new LanguageVM.Item { Lang = "fr", FullLang = "Français" });
            languages.language.Add(new LanguageVM.Item { Lang = "se", FullLang = "Svenska" });
            comboLang.ItemsSource = languages.language;
            comboLang.SelectedValue = App.lang;

            EmailClientsVM clients = ec.FindEmailClient("DlgSettings_Loaded");
            // The return value is ignored here. When nothing is saved, clientName stays null,
            // FirstOrDefault finds no match, and no client is selected.
            ec.GetActiveEmailClient("DlgSettings_Loaded");
            comboClient.ItemsSource = clients.emailClients;
            // Matches on both name and version, so "Outlook" with "16.0" selects only that entry
            // and not "Outlook" with "15.0".
            comboClient.SelectedItem = clients.emailClients.FirstOrDefault(client => client.Client == ec.clientName && client.Version == ec.clientVersion);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            App.BackToMain();
        }
        private void Annuleren_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Ok_OnClick(object sender, RoutedEventArgs e)
        {
            App.lang = (string)comboLang.SelectedValue;
            new WindowsRegistry().Reg_WriteValue(RegistryHive.CurrentUser, RegistryView.Default, EmailClient.travelKey, "Language", App.lang, RegistryValueKind.String, "DlgSettings->Ok_OnClick(1)");
            // The pattern match skips saving when no client is selected, for example when no
            // Outlook is installed and the list is empty.
            if (comboClient.SelectedItem is EmailClientsVM.Item client)
                ec.SaveActiveEmailClient(client.Client, client.Version, "DlgSettings->Ok_OnClick(2)");
            Close();
        }
    }
}
