/*
 * A WPF value converter, usable as a markup extension, that reports whether the bound object
 * implements IArithmeticParameterViewModel; it works one way only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Markup;

using Velledex.DeviceUI.UidRenderer.Interfaces;

// ReSharper disable once CheckNamespace
namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    #region Usings

    #endregion

    public class ObjectToBooleanIsParameterConverter
        : NonSingletonConverterMarkupExtension<ObjectToBooleanIsParameterConverter>
    {
        #region Override Methods

        #region Public Methods

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value gives false, because a type test on null fails, and so does any object
            // of another type.
            return value is IArithmeticParameterViewModel;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion

        #endregion
    }
}
