using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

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

        /// <summary>
        /// The value typed in the parameter's editor is written (its SaveCommand) when the editor loses the focus; an
        /// unchanged value is not written.
        /// </summary>
        private void UidParameterContentControl_LostFocus(object sender, RoutedEventArgs e)
        {
            if (DataContext is IParameterViewModel parameter && parameter.Value is IOverruleDataAttributeViewModel value && !value.IsCurrentDataEqualToCache())
            {
                parameter.SaveCommand.Execute(null);
            }
        }
    }
}
