using System.ComponentModel;

namespace ModbusConfigurationTool.Utility
{
    /// <summary>
    /// Base of the view model and the models: raises PropertyChanged for the bindings.
    /// </summary>
    public class NotifyChange : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
