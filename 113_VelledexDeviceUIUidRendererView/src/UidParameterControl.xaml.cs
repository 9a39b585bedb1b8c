using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.View
{
    /// <summary>
    /// Interaction logic for UidParameterControl.xaml
    /// </summary>
    public partial class UidParameterControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UidParameterControl"/> class.
        /// </summary>
        public UidParameterControl()
        {
            // ImageView binds by element name to UidParameterControl, and ItemStateView looks it
            // up as an ancestor, to read its DataContext.
            InitializeComponent();            
        }
    }
}
