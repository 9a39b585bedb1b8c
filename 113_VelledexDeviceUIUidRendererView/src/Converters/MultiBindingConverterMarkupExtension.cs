/*
 * Base class that lets a multi-value converter be used directly as a XAML markup extension. The
 * extension supplies one shared instance per converter type.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    public abstract class MultiBindingConverterMarkupExtension<T>
        : MarkupExtension, IMultiValueConverter where T : class, new()
    {
        /// <summary>
        /// Static in a generic class, so each closed type T has its own single cached instance.
        /// </summary>
        private static T _converter = null;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new T());
        }

        public abstract object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture);

        /// <summary>
        /// By default converting back throws NotSupportedException; subclasses may override this.
        /// </summary>
        public virtual object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) => throw new NotSupportedException();
    }

}
