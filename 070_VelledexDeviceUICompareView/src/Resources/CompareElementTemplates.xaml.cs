/*
 * Resource dictionary of compare templates, which CompareElementSelector loads and searches by
 * item type name.
 */
using System.Windows;

namespace Velledex.DeviceUI.Compare.View.Resources
{
    /// <summary>
    /// CompareElementTemplates
    /// </summary>
    public partial class CompareElementTemplates : ResourceDictionary
    {
        /// <summary>
        /// Constructor - CompareElementTemplates
        /// </summary>
        public CompareElementTemplates()
        {
            // Fills the dictionary from the compiled XAML.
            InitializeComponent();
        }
    }
}
