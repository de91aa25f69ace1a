using System;
using System.IO;

namespace EmailManager
{
  public class ErrorHandler
  {
    // appends a dated line to the log in the "Travel SMTP" folder that MainWindow creates
    public void ErrorLog(string errorCaller, string info, Exception ex)
    {
      try
      {
        string logFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Travel SMTP", "ErrorLog.txt");
        File.AppendAllText(logFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + errorCaller + " " + info + ": " + ex.Message + Environment.NewLine);
      }
      catch (Exception)
      {
        // the log itself can't be written: nothing left to report to
      }
    }
  }
}
