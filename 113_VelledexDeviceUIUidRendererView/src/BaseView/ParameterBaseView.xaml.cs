namespace Velledex.DeviceUI.UidRenderer.View.BaseView
{
    /// <summary>
    /// This class represents the parameter base UID view which displays the UID contents
    /// </summary>
    public partial class ParameterBaseView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterBaseView" /> class
        /// </summary>
        public ParameterBaseView()
        {
            // The parameter contents come from the XAML and its bindings; no code-behind state is
            // kept.
            this.InitializeComponent();
        }
    }
}
