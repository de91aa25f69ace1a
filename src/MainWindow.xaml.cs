/*
 * Runs the main window. At construction it ends its own process if another one with the same name
 * is running, then creates an application-data folder. Once the content is rendered it tries an
 * API login and falls back to a login screen. If that fails too, it reports by logonRC and shuts
 * down; otherwise it looks up installed email clients. The buttons minimise the window and hide it
 * from the taskbar while a modal dialog runs.
 */
using System.Windows;
using System.Diagnostics;
using System;
using System.Windows.Input;
using System.IO;
using System.Windows.Controls;
using System.ComponentModel;

namespace EmailManager
{
  /// <summary>
  /// Interaction logic for MainWindow.xaml
  /// </summary>
  public partial class MainWindow : Window
  {
    public WebApi webApi = new WebApi();
    public string logDir;
    public int logonRC;

    public MainWindow()
    {
      InitializeComponent();
      this.ContentRendered += new EventHandler(MainWindow_ContentRendered);
      this.Loaded += new RoutedEventHandler(MainWindow_Loaded);
      // The lookup returns every process with this executable's name, including this one, so the
      // loop skips the current Id; if any other remains, this new instance kills itself and the
      // first one keeps running.
      Process[] processes = Process.GetProcessesByName
      (Process.GetCurrentProcess().ProcessName);
      StateChanged += Window_StateChanged;
      foreach (Process processDup in processes)
      {
        if (processDup.Id != Process.GetCurrentProcess().Id)
        {
          Process.GetCurrentProcess().Kill();
        }
      }
      ErrorHandler err = new ErrorHandler();

      try
      {
        // Creates the Travel SMTP folder under the roaming application data path; CreateDirectory
        // does nothing when the folder already exists, and any failure is only logged so the
        // window still opens.
        Directory.CreateDirectory(Environment.GetFolderPath(
          Environment.SpecialFolder.ApplicationData) + @"\Travel SMTP");
      }
      catch (IOException io)
      {
        err.ErrorLog("MainWindow(1)", null, io);
      }
      catch (UnauthorizedAccessException ua)
      {
        err.ErrorLog("MainWindow(1)", null, ua);
      }
      catch (PlatformNotSupportedException pno)
      {
        err.ErrorLog("MainWindow(1)", null, pno);
      }
      catch (NotSupportedException ns)
      {
        err.ErrorLog("MainWindow(1)", null, ns);
      }
      catch (Exception e)
      {
        err.ErrorLog("MainWindow(1)", null, e);
      }
    }

    public void MainWindow_ContentRendered(object sender, EventArgs e)// Window is shown
    {
      TravelCredentials travel = new TravelCredentials();
      var rc = travel.ApiLogin("MainWindw_ContentRendered(1)");
      // Any nonzero rc opens the interactive login screen, and logonRC is checked after it
      // returns.
      if (rc != 0)
      {
        travel.ShowLoginScreen();
        if (logonRC != 0)
        {
          // Example: logonRC -2 shows the no-internet message and -1 shows nothing; any other
          // nonzero value shows nothing but still closes the application.
          switch (logonRC)
          {
            case -2:
              MessageBox.Show(Application.Current.FindResource("geenInternet").ToString());// error geen internet
              break;
            case -4:
              MessageBox.Show(Application.Current.FindResource("errorOnbekend").ToString());// unknown error
              break;
            case -1:
              break;// if credentials the wrong exit silently.
          }
          Close_OnClick(null, null);
          return;
        }
      }
      EmailClient emailClient = new EmailClient();// find installed email clients after we log in.
      emailClient.FindEmailClient("MainWindow_ContentRendered(2)");
    }

    // bring the window to the front once it is loaded
    private void MainWindow_Loaded(object sender, RoutedEventArgs e) { Activate(); }

    // window is closing
    private void mainWindow_Closing(object sender, CancelEventArgs e)
    {
      // The close is cancelled and Shutdown is called instead, so closing this window ends the
      // whole application.
      e.Cancel = true;
      Application.Current.Shutdown();
    }

    // lets the window follow the mouse
    private void Window_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
      if (e.ChangedButton == MouseButton.Left)
      {
        DragMove();
      }
    }

    // activate the taskbar when restored
    private void Window_StateChanged(object sender, EventArgs e)
    {
      if (WindowState != WindowState.Minimized)
      {
        ShowInTaskbar = true;
      }
    }

    // close
    private void Close_OnClick(object sender, RoutedEventArgs e)
    {
      Close();
      Application.Current.Shutdown();
    }

    // open the setting screen, minimize mainWindow
    private void Settings_OnClick(object sender, RoutedEventArgs e)
    {
      // Hiding the taskbar button before minimising keeps the window out of the taskbar while the
      // modal dialog runs; Window_StateChanged brings the button back once the window is no longer
      // minimised.
      ShowInTaskbar = false;
      WindowState = WindowState.Minimized;
      DlgSettings showSettings = new DlgSettings();
      showSettings.ShowDialog();
    }

    // minimize
    private void Minimize_OnClick(object sender, RoutedEventArgs e)
    {
      WindowState = WindowState.Minimized;
    }

    // email selection
    private void EmailSettings_OnClick(object sender, RoutedEventArgs e)
    {
      ShowInTaskbar = false;
      WindowState = WindowState.Minimized;
      DlgEmailKeuze showEmailSettings = new DlgEmailKeuze();
      showEmailSettings.ShowDialog();
    }

    // show usage statistics
    private void UsageStats_OnClick(object sender, RoutedEventArgs e)
    {
      ShowInTaskbar = false;
      WindowState = WindowState.Minimized;
      DlgUsage showUsage = new DlgUsage();
      showUsage.ShowDialog();
    }
  }
}
