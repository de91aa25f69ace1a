using System;
using System.Runtime.InteropServices;
using System.Windows;
using Microsoft.Win32;

namespace EmailManager
{
  public partial class App : Application
  {
    // nl, en, de, fr or se: the language saved by the settings window
    public static string lang = new WindowsRegistry().Reg_ReadValue(RegistryHive.CurrentUser, RegistryView.Default, EmailClient.travelKey, "Language", "App(1)") as string ?? "en";

    [DllImport("user32.dll", SetLastError = true)]
    static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
    [DllImport("user32.dll")]
    static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

    private const int SW_SHOWNORMAL = 1;

    // restore and activate the main window when a dialog closes
    public static void BackToMain()
    {
      // A null class name matches any window class, so only the title is compared; a main window
      // with any other title is not found.
      var handle = FindWindow(null, "E-mail Manager");
      // Zero means no such window exists, and nothing is restored.
      if (handle != IntPtr.Zero)
        ShowWindow(handle, SW_SHOWNORMAL);
    }
  }
}
