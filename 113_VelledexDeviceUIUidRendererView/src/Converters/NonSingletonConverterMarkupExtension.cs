/*
 * Base for value converters used directly as XAML markup extensions, with ProvideValue returning
 * the instance itself. XAML builds a new extension object at each use, so converters that keep
 * state per binding, such as a remembered axis label, derive from it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public abstract class NonSingletonConverterMarkupExtension<T> : MarkupExtension, IValueConverter
        where T : class, new()
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public abstract object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }
}
