using System.Windows;

namespace Velledex.DeviceUI.Compare.View.Resources
{
    /// <summary>
    /// Interaction logic for CommonResourceDictionary.xaml
    /// </summary>
    public partial class CommonResourceDictionary : ResourceDictionary
    {
        /// <summary>
        /// Constructor - CommonResourceDictionary
        /// </summary>
        public CommonResourceDictionary()
        {
            // Fills this dictionary with the entries declared in CommonResourceDictionary.xaml.
            InitializeComponent();
        }
    }
}
