/*
 * Code-behind for the action item view; its constructor only loads the XAML-defined layout through
 * InitializeComponent.
 */
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using System.Windows;
using System.Windows.Media.Animation;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView
{
    /// <summary>
    /// Interaction logic for ActionView.xaml
    /// </summary>
    public partial class ActionView
    {
      public ActionView()
        {
            InitializeComponent();
        }
    }
}
