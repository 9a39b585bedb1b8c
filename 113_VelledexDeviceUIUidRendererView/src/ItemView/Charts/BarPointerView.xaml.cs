/*
 * Code-behind for a bar pointer on an Actipro linear gauge; its constructor only builds the
 * XAML-defined content through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

using ActiproSoftware.Windows.Controls.Gauge;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView.Charts
{
    public partial class BarPointerView : LinearPointerBar
    {

        /// <summary>
        /// C'tor
        /// </summary>
        public BarPointerView()
        {
            this.InitializeComponent();
        }

    }
}
