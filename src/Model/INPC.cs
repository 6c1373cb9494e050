using System.ComponentModel;

namespace Fiber.Model
{
    /// <summary>
    /// Base of the bindable items: raises PropertyChanged for the named property.
    /// </summary>
    public class INPC : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
