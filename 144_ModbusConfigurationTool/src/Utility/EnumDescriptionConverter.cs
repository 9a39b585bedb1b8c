/*
 * Turns an enum value into display text for WPF bindings. Convert casts the bound value to Enum
 * and returns the text of its first DescriptionAttribute, or the member name if it has none.
 * Conversion works one way only; ConvertBack returns an empty string for any input.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Data;

namespace ModbusConfigurationTool.Utility
{
    public class EnumDescriptionConverter : IValueConverter
    {
        private string GetEnumDescription(Enum enumObj)
        {
            FieldInfo fieldInfo = enumObj.GetType().GetField(enumObj.ToString());
            object[] descriptionAttributes = fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
            // A member without a description falls back to its name as given by ToString.
            if (descriptionAttributes.Length == 0)
            {
                return enumObj.ToString();
            }
            else
            {
                // Only the first DescriptionAttribute is read; other custom attributes
                // are ignored.
                DescriptionAttribute descriptionAttribute = descriptionAttributes[0] as DescriptionAttribute;
                return descriptionAttribute.Description;
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!string.IsNullOrEmpty(value.ToString()))
            {
                // The bound value must be an enum; any other type makes this cast throw
                // InvalidCastException.
                Enum enumValue = (Enum)value;
                return GetEnumDescription(enumValue);
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns an empty string for every input, whatever the target type.
            return string.Empty;
        }
    }
}
