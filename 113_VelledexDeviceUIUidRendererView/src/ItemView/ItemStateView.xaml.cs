/*
 * Code-behind for the item state view; its constructor does nothing beyond loading the
 * XAML-defined layout through InitializeComponent, so all behaviour lives in markup.
 */
using System.Windows;
using System.Windows.Controls;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using System.CodeDom;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView
{
    /// <summary>
    /// Interaction logic for ItemStateView.xaml
    /// </summary>
    public partial class ItemStateView
    {
        public ItemStateView()
        {
            InitializeComponent();
        }
    }
}
