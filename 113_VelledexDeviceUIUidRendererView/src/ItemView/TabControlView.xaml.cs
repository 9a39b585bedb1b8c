/*
 * Sizes the tab control to the visible width of the enclosing top-level scroll area. When the
 * control loads, it looks up an ancestor ScrollViewer named TopLevelScrollViewer and binds its own
 * Width to that viewer's ViewportWidth through TabControlWidthConverter. If no such ancestor
 * exists, it logs an error and leaves Width as it is. The lookup is done on Loaded because the
 * ancestor chain can only be walked once the control is in the visual tree.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.View.Converters.TabControl;
using Velledex.DeviceUI.UidRenderer.View.Helpers;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows;

namespace Velledex.DeviceUI.UidRenderer.View.ItemView
{
    /// <summary>
    /// Interaction logic for TabControlView.xaml
    /// </summary>
    public partial class TabControlView : UserControl
    {
        public TabControlView()
        {
            InitializeComponent();
        }

        private void TabControlViewUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // find the scroll viewer whose viewport width TabControlView width is supposed to bound to
            var topLevelScrollViewer = VisualTree.FindAncestor<ScrollViewer>(this, "TopLevelScrollViewer");

            if (topLevelScrollViewer != null)
            {
                // creates Binding to TabControlView width property
                var myBinding = new Binding();
                myBinding.Converter = new TabControlWidthConverter();
                myBinding.Source = topLevelScrollViewer;
                myBinding.Path = new PropertyPath("ViewportWidth");
                // Because the source is a dependency property, Width is recomputed through the
                // converter whenever the viewport width changes.
                SetBinding(WidthProperty, myBinding);
            }
            else
            {
                var uidRendererLogEntry = new UidRendererLogEntry("TabControlView:Loaded event. Unable to find the dockpanel where TabControlView width is supposed to bound to",
                    TraceEventType.Error);

                UidRendererServiceLocator.Instance.Logger.Log(uidRendererLogEntry);
            }
        }

    }
}
