using System.Windows;
using System.Windows.Controls;
using Velledex.DeviceUI.Actions.Common;
using Velledex.DeviceUI.UidRenderer.Interfaces;


namespace Velledex.DeviceUI.Actions.View
{
    /// <summary>
    /// Interaction logic for ActionView.xaml
    /// </summary>
    public partial class ActionView : UserControl
    {
        /// <summary>
        /// Named elements such as ActionViewScrollViewer are null until InitializeComponent runs.
        /// </summary>
        public ActionView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// An input request's parameter writes the value typed in its editor (its SaveCommand) when the editor loses the
        /// focus, so the value is set before the request is answered.
        /// </summary>
        private void ResponseObject_LostFocus(object sender, RoutedEventArgs e)
        {
            ((sender as ContentControl)?.Content as IParameterViewModel)?.SaveCommand.Execute(null);
        }
    }
}
