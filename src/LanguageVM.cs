/*
 * Keeps an observable collection of language entries, each carrying a Lang and a FullLang string,
 * and lets callers replace the whole collection through the property.
 */
using System.Collections.ObjectModel;

namespace EmailManager
{
  public class LanguageVM : ObservableObject
  {
    ObservableCollection<Item> _Language = new ObservableCollection<Item>();
    public ObservableCollection<Item> language
    {
      get { return _Language; }
      set { _Language = value; }
    }
    public class Item : ObservableObject
    {
      public string Lang { get; set; }
      public string FullLang { get; set; }
    }
  }
}
