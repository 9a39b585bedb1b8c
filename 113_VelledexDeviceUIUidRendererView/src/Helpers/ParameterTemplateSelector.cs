using System;
using System.Windows;
using System.Windows.Controls;

namespace Velledex.DeviceUI.UidRenderer.View.Helpers
{
    /// <summary>
    /// Returns the datatemplate from the uid render view model instance based on the parameter type assigned to uid model.
    /// </summary>
    public class ParameterTemplateSelector : DataTemplateSelector
    {
        private readonly ResourceDictionary _parametertemplatesresource;

        public ParameterTemplateSelector()
        {
            try
            {
                // Loaded once per selector instance; if loading throws, the dictionary stays null
                // and every later lookup fails inside SelectTemplate's catch.
                _parametertemplatesresource = new ResourceDictionary { Source = new Uri("/Velledex.DeviceUI.UidRenderer.View;component/Resources/UidTemplates.xaml", UriKind.RelativeOrAbsolute)};

                if (_parametertemplatesresource == null)
                {
                    throw new ArgumentNullException("_parametertemplatesresource", "UidItemTemplates.xaml is not loaded.");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Parameter template implementation.
        /// </summary>
        /// <param name="item">UidItemViewModel</param>
        /// <param name="container">ui container</param>
        /// <returns>data template</returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Starts as an empty template so an exception still returns a non-null, blank template
            // rather than null.
            DataTemplate template = new DataTemplate();
            try
            {
                if(item != null)
                {
                    if (container is FrameworkElement)
                    {
                        string parameterViewModelTemplateName;

                        // Key is the item's runtime type name plus a suffix, e.g. an item of type
                        // FooViewModel looks up "FooViewModelDataTemplate".
                        parameterViewModelTemplateName = string.Format("{0}DataTemplate", item.GetType().Name);

                        template = GetResourceTemplate(parameterViewModelTemplateName);
                    } 
                }
                
                // Falls back to the "Undefined" key when the item is null, the container is not a
                // FrameworkElement, or no template with the derived key exists.
                if(template == null)
                {
                    template = GetResourceTemplate("Undefined");
                }
            }
            catch (Exception)
            {
                
            }
            return template;
        }

        /// <summary>
        /// Verifies the existing resource templates and returns the matching one as data template.
        /// </summary>
        /// <param name="templatename">resource template name.</param>
        /// <returns>The matching resource template.</returns>
        private DataTemplate GetResourceTemplate(string templatename)
        {
            return _parametertemplatesresource[templatename] as DataTemplate;
        }
    }        
}
