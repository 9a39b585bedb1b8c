/*
 * Code-behind for a table container user control. Its constructor builds the XAML-defined content
 * through InitializeComponent, and it also holds the TableButton_Click handler.
 */
using System.Windows;
using System.Windows.Controls;

using Velledex.DeviceUI.UidRenderer.Common.ViewModels;



namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Containers
{
    /// <summary>
    /// Interaction logic for TableContainerView.xaml
    /// </summary>
    public partial class TableContainerView : UserControl
    {

        public TableContainerView()
        {
            this.InitializeComponent();          
        }


        private void TableButton_Click(object sender, RoutedEventArgs e)
        {
      
        }
    }
}
