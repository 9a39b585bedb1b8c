/*
 * Returns the first DescriptionAttribute text of an enum value, and its ToString text otherwise.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace ModbusConfigurationTool.Utility
{
    public class EnumUtility
    {
        public static string GetEnumDescription(Enum value)
        {
            FieldInfo fieldInfo = value.GetType().GetField(value.ToString());
            // A value that matches no named member, such as an undefined number cast to the enum,
            // has no field, so its ToString text is returned.
            if (fieldInfo == null)
            {
                return value.ToString();
            }
            DescriptionAttribute[] attributes = (DescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributes != null && attributes.Length > 0)
            {
                return attributes[0].Description;
            }
            return value.ToString();
        }
    }
}
