using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    /// <summary>
    /// Base class for value converters that can be used directly as markup extensions.
    /// A single shared instance of the converter is handed out.
    /// </summary>
    public abstract class ConverterMarkupExtension<T> : MarkupExtension, IValueConverter where T : class, new()
    {
        /// <summary>
        /// There is one instance per closed generic type T, and every XAML use of that converter
        /// shares it.
        /// </summary>
        private static T _converter;

        protected ConverterMarkupExtension()
        {
        }

        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public abstract object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Created lazily on the first ProvideValue through T's parameterless constructor.
            // Later calls return the same object.
            if (_converter == null)
            {
                _converter = new T();
            }

            return _converter;
        }
    }
}
