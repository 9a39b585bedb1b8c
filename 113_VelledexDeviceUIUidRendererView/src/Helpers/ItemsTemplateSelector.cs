using System;
using System.Windows;
using System.Windows.Controls;

namespace Velledex.DeviceUI.UidRenderer.View.Helpers
{
    /// <summary>
    /// Defines the <see cref="ItemsTemplateSelector" />.
    /// </summary>
    public class ItemsTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Defines the _uidtemplatesresource.
        /// </summary>
        private readonly ResourceDictionary _uidtemplatesresource;

        /// <summary>
        /// Initializes a new instance of the <see cref="ItemsTemplateSelector"/> class.
        /// </summary>
        public ItemsTemplateSelector()
        {
            // Templates load once per selector instance from the assembly's UidTemplates.xaml
            // resource; a bad path throws here, from the constructor.
            _uidtemplatesresource = new ResourceDictionary { Source = new Uri("/Velledex.DeviceUI.UidRenderer.View;component/Resources/UidTemplates.xaml", uriKind: UriKind.RelativeOrAbsolute) };

            if (_uidtemplatesresource == null)
            {
                throw new ArgumentNullException("_uidtemplatesresource", "UidItemTemplates.xaml is not loaded.");
            }
        }

        /// <summary>
        /// The select template.
        /// </summary>
        /// <param name="item">The item<see cref="object"/>.</param>
        /// <param name="container">The container<see cref="DependencyObject"/>.</param>
        /// <returns>The <see cref="DataTemplate"/>.</returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Without a non-null item inside a FrameworkElement container, or on any failure, an
            // empty template is returned instead of null.
            var dataTemplate = new DataTemplate();
            try
            {
                if (item != null && container is FrameworkElement)
                {
                    // The key is the item's runtime type name, so a template keyed by that name
                    // must exist in UidTemplates.xaml, with an "Undefined" entry used as the
                    // fallback.
                    var templatekey = item.GetType().Name;
                    dataTemplate = GetTemplateFromResource(templatekey) ?? GetTemplateFromResource("Undefined");
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return dataTemplate;
        }

        /// <summary>
        ///  The GetTemplateFromResource.
        /// </summary>
        /// <param name="templateKey">The templateKey<see cref="string"/>.</param>
        /// <returns>The <see cref="DataTemplate"/>.</returns>
        private DataTemplate GetTemplateFromResource(string templateKey)
        {
            // A missing key or a resource that is not a DataTemplate gives null here.
            return _uidtemplatesresource[templateKey] as DataTemplate;
        }
    }
}
