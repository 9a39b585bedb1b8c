namespace Velledex.DeviceUI.UidRenderer.View.BaseView
{
    /// <summary>
    /// This class represents the container control which displays a ContentControl
    /// </summary>
    public partial class ContainerBaseView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ContainerBaseView" /> class
        /// </summary>
        public ContainerBaseView()
        {
            // The ContentControl host is built from XAML; its content is supplied through
            // bindings.
            this.InitializeComponent();
        }
    }
}
