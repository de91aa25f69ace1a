/*
 * Base class for the view models, supplying the PropertyChanged event that INotifyPropertyChanged
 * requires.
 */
using System.ComponentModel;

namespace EmailManager
{
  public class ObservableObject : INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;
  }
}
