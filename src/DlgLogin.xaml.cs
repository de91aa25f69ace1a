/*
 * Login dialog that passes the typed user name and password to TravelCredentials.Login, using the
 * main window's webApi. It stores the returned code in MainWindow.logonRC and closes, so the code
 * that opened the dialog can read the result afterwards.
 */
using System.Windows;

namespace EmailManager
{
    public partial class DlgLogin
    {
        public DlgLogin()
        {
            InitializeComponent();
            Loaded += DlgLogin_Loaded;
        }

        private void DlgLogin_Loaded(object sender, RoutedEventArgs e)
        {
            // Title of the Window
            if (App.lang == "nl")
                Title = "Inloggen";
            else if (App.lang == "de")
                Title = "Anmelden";
            else if (App.lang == "fr")
                Title = "Connexion";
            else if (App.lang == "se")
                Title = "Logga in";
            else
                Title = "Login";

            Activate();
            textUser.Focus();
        }

        // Cancel (IsCancel) closes the window and leaves logonRC at -1
        private void Login_OnClick(object sender, RoutedEventArgs e)
        {
            // Relies on the application's main window being a MainWindow; window holds the webApi
            // and receives logonRC.
            var window = Application.Current.MainWindow as MainWindow;
            window.logonRC = new TravelCredentials().Login(window.webApi, textUser.Text, passwordBox.Password, "DlgLogin->Login_OnClick(1)");
            Close();
        }
    }
}
