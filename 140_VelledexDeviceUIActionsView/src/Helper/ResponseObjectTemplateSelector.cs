using Velledex.CCS.Common.Data;
using Velledex.DeviceUI.Actions.Common;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Velledex.DeviceUI.Actions.View.Helper
{
    /// <summary>
    /// Custom Template selector that picks a <see cref="DataTemplate"/> by the type name of the item,
    /// falling back to the UidParameterControl template
    /// </summary>
    public class ResponseObjectTemplateSelector : DataTemplateSelector
    {

        private readonly ResourceDictionary _uidtemplatesresource;

        public ResponseObjectTemplateSelector()
        {
            _uidtemplatesresource = new()
            {
                Source = new System.Uri("/Velledex.DeviceUI.Actions.View;component/Resources/CommonResourceDictionary.xaml", UriKind.RelativeOrAbsolute)
            };
        }

        /// <summary>
        /// Lookup uses the simple type name, so same-named types in different namespaces share a
        /// template.
        /// </summary>
        public override DataTemplate? SelectTemplate(object item, DependencyObject container)
        {
            DataTemplate? template = new DataTemplate();
            try
            {
                // Returns an empty template, not null, for a null item or non-FrameworkElement
                // container.
                if (item is null || container is not FrameworkElement)
                    return template;

                var responseName = item.GetType().Name;
                // Gives null when neither the type name nor the UidParameterControl key is in the
                // dictionary.
                template = GetDataTemplate(responseName) ?? GetDataTemplate("UidParameterControl");
            }
            catch (Exception)
            {
            }
            // Any lookup exception is swallowed and the empty template is returned.
            return template;
        }

        /// <summary>
        /// Get template from CommonResourceDictionary.xaml
        /// </summary>
        /// <param name="responseName">DataContext Name</param>
        private DataTemplate? GetDataTemplate(string responseName)
        {
            return _uidtemplatesresource[responseName] as DataTemplate;
        }
    }
}
