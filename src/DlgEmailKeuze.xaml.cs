using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Markup;
using Microsoft.Win32;

namespace EmailManager
{
    public partial class DlgEmailKeuze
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

        /// <summary>
        /// While true, closing this dialog restores the main "E-mail Manager" window. Each button
        /// that opens another dialog clears it first, so the main window stays hidden.
        /// </summary>
        private bool backToMain = true;

        public DlgEmailKeuze()
        {
            InitializeComponent();
            Loaded += DlgEmailKeuze_Loaded;

            // Make room for French texts by changing the window size
            var tc = System.Threading.Thread.CurrentThread.CurrentCulture.ToString();
            // CurrentCulture.ToString() gives the full culture name, so only a culture named
            // exactly "fr" gets the taller layout.
            if (tc == "fr")
            {
                Height = 560;
                Border1.Height = 335;
                Border2.Height = 335;
                Wrap1.Height = 270;
                Wrap2.Height = 270;
            }
        }

        private void DlgEmailKeuze_Loaded(object sender, RoutedEventArgs e)
        {
            // Title of the Window
            if (App.lang == "nl")
                Title = "E-mail instellingen";
            else if (App.lang == "de")
                Title = "E-Mail-Einstellungen";
            else if (App.lang == "fr")
                Title = "Paramètres de messagerie";
            else if (App.lang == "se")
                Title = "E-postinställningar";
            else
                Title = "Email settings";

            Activate();
        }
        /// <summary>
        /// FindWindow with a null class matches any top-level window titled "E-mail Manager". When
        /// no such window exists, nothing is restored.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (backToMain)
            {
                // Cleared before restoring, so a second Closing event does not restore the main
                // window again.
                backToMain = false;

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
        private void ToTravelSMTP_OnClick(object sender, RoutedEventArgs e)
        {
            // Must be cleared before Close, because Close raises Window_Closing, which would
            // otherwise restore the main window.
            backToMain = false;
            DlgEmailToTravelSMTP dlg = new DlgEmailToTravelSMTP();
            dlg.Show();
            Close();
        }
        private void RestoreOriginal_OnClick(object sender, RoutedEventArgs e)
        {
            backToMain = false;
            DlgEmailRestore dlgER = new DlgEmailRestore();
            dlgER.Show();
            Close();
        }
        private void Geavanceerd_OnClick(object sender, RoutedEventArgs e)
        {
            backToMain = false;
            DlgEmailAdvanced dlgEA = new DlgEmailAdvanced();
            dlgEA.Show();
            Close();

        }
    }
}
