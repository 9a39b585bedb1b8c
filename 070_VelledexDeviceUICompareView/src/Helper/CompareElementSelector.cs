using System;
using System.Windows;
using System.Windows.Controls;

namespace Velledex.DeviceUI.Compare.View.Helper
{
    /// <summary>
    /// Classed that is used to select the template required to
    /// render compare view elements.
    /// </summary>
    public class CompareElementSelector : DataTemplateSelector
    {
        #region Data

        /// <summary>
        /// Xaml resource containing templates custom to compare elements
        /// </summary>
        private readonly ResourceDictionary _comparetemplatesresource;

        #endregion

        #region Methods

        /// <summary>
        /// CompareElementSelector
        /// </summary>
        public CompareElementSelector()
        {
            try
            {
                // Loaded once per selector. If loading throws, the field stays null and each later
                // lookup throws.
                _comparetemplatesresource = new ResourceDictionary
                {
                    Source = new Uri("/Velledex.DeviceUI.Compare.View;component/Resources/CompareElementTemplates.xaml", UriKind.RelativeOrAbsolute)
                };

                if (_comparetemplatesresource == null)
                {
                    throw new ArgumentNullException("_comparetemplatesresource", "CompareElementTemplates.xaml is not loaded.");
                }
            }
            // suppress "Empty Exception"
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// SelectTemplate
        /// </summary>
        /// <param name="item"></param>
        /// <param name="container"></param>
        /// <returns></returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            DataTemplate result = null;

            try
            {
                // Null items, non-FrameworkElement containers and lookups that throw all get this
                // empty template, not null.
                result = new DataTemplate();

                if ((item != null) && (container is FrameworkElement))
                {
                    // The key is the type name without namespace, so same-named types share one
                    // template.
                    string lookup = string.Format("{0}", item.GetType().Name);

                    result = GetTemplate(lookup);

                    if (result == null)
                    {
                        // Used when no entry has that key or the entry is not a DataTemplate; may
                        // still be null.
                        result = GetTemplate("Undefined");
                    }
                }
            }
            // suppress "Empty Exception"
            catch (Exception)
            {
            }

            return result;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// GetTemplate
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private DataTemplate GetTemplate(string input)
        {           
           // A missing key gives null, and a non-template entry also gives null.
           return _comparetemplatesresource[input] as DataTemplate;
        }
        #endregion
    }
}
