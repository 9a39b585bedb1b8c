using System.Windows;

namespace ModbusConfigurationTool
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // Every XAML binding resolves against this view model, one instance per window.
            this.DataContext = new ModbusConfigurationTool.ViewModel.ModbusConfigurationToolVM();
        }
    }
}
