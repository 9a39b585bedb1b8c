/*
 * Maps an AttributeHandlingEnum flags value to a boolean telling whether its Show flag is set;
 * ConvertBack returns null, so the binding only works one way.
 */
using System;
using System.Windows;
using System.Diagnostics.CodeAnalysis;
using Velledex.CCS.Common.Data;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    public class HandlingEnumToBoolConverter : ConverterMarkupExtension<HandlingEnumToBoolConverter>
    {
        public override object Convert(object value, Type targetType, [SuppressMessage("ReSharper", "RedundantNameQualifier"), SuppressMessage("ReSharper", "RedundantAssignment")] object parameter, System.Globalization.CultureInfo culture)
        {            
            if (value is AttributeHandlingEnum) 
            {
                // The mask keeps just the Show bit, so a value that combines Show with other flags
                // still yields true; null or any value that isn't an AttributeHandlingEnum falls
                // through to false.
                return ((AttributeHandlingEnum)Enum.ToObject(typeof(AttributeHandlingEnum), value) & AttributeHandlingEnum.Show) == AttributeHandlingEnum.Show;
            }
            return false;
        }

        public override object ConvertBack(object value, Type targetType, [SuppressMessage("ReSharper", "RedundantNameQualifier"), SuppressMessage("ReSharper", "RedundantAssignment")] object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
