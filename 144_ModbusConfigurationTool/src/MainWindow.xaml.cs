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

        /// <summary>
        /// Closing hands over to the view model's closing command, which offers to save and then ends the program.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ((ModbusConfigurationTool.ViewModel.ModbusConfigurationToolVM)DataContext).WindowClosingCmd.Execute(null);
        }
    }
}
