/*
 * Code-behind for the item error view; construction only loads the XAML-defined layout through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView
{
    /// <summary>
    /// Interaction logic for ItemErrorView.xaml
    /// </summary>
    public partial class ItemErrorView
    {
        public ItemErrorView()
        {
            InitializeComponent();            
        }
    }
}
