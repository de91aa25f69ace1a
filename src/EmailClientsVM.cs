/*
 * Holds a list of email client entries, each with Client, Version, Label and ImageName strings, in
 * a collection that raises notifications when entries are added or removed.
 */
using System.Collections.ObjectModel;

namespace EmailManager
{
  public class EmailClientsVM : ObservableObject
  {
    ObservableCollection<Item> _EmailClients = new ObservableCollection<Item>();
    public ObservableCollection<Item> emailClients
    {
      get { return _EmailClients; }
      set { _EmailClients = value; }
    }
    public class Item : ObservableObject
    {
      public string Client { get; set; }
      public string Version { get; set; }
      public string Label { get; set; }
      public string ImageName { get; set; }
    }

  }
}
