/*
 * Keeps an observable collection of Periode entries, each holding only a Maand string; assigning
 * mijnVerbruik swaps the collection object itself rather than its contents.
 */
using System.Collections.ObjectModel;

namespace EmailManager
{
  public class VerbruikVM : ObservableObject
  {
    ObservableCollection<Periode> _MijnVerbruik = new ObservableCollection<Periode>();
    public ObservableCollection<Periode> mijnVerbruik
    {
      get { return _MijnVerbruik; }
      set { _MijnVerbruik = value; }
    }
    public class Periode : ObservableObject
    {
      public string Maand { get; set; }
    }
  }
}
