/*
 * View model for the account dialogs. Its list holds one Item per mail account, with the address,
 * the current and originally read outgoing server, the registry keys, and the selection and
 * display state.
 */
using System.Collections.ObjectModel;

namespace EmailManager
{
  public class EmailAccountsVM : ObservableObject
  {
    ObservableCollection<Item> _EmailAccounts = new ObservableCollection<Item>();
    public ObservableCollection<Item> emailAccounts
    {
      get { return _EmailAccounts; }
      set { _EmailAccounts = value; }
    }
    public class Item : ObservableObject
    {
      public string Email { get; set; }
      public string Out_Server { get; set; }
      /// <summary>
      /// Set to the same value as Out_Server when loaded, so a difference between the two marks an
      /// edited server.
      /// </summary>
      public string Out_ServerOrig { get; set; }
      public string FullKeyOutlook { get; set; }
      public string FullKeyTravel { get; set; }
      public string SubKey { get; set; }
      public bool IsChecked { get; set; }
      public string Color { get; set; }
      public bool IsEnabled { get; set; }
    }
  }
}
