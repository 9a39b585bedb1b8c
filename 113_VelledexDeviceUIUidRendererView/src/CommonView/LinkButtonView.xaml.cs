namespace Velledex.DeviceUI.UidRenderer.View.CommonView
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// This class represents link button view which contains a button and it's actions
    /// </summary>
    public partial class LinkButtonView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LinkButtonView" /> class
        /// </summary>
        public LinkButtonView()
        {
            // The button and its actions are wired in XAML, so this constructor must keep calling
            // InitializeComponent or the view renders empty.
            InitializeComponent();
        }
    }
}
