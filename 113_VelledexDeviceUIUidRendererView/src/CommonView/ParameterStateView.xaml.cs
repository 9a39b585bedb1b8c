namespace Velledex.DeviceUI.UidRenderer.View.CommonView
{
    /// <summary>
    /// This class represents parameter status view which has a status image
    /// </summary>
    public partial class ParameterStateView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterStateView" /> class
        /// </summary>
        public ParameterStateView()
        {
            // The status image and its bindings come only from the XAML loaded by this call.
            InitializeComponent();
        }
    }
}
