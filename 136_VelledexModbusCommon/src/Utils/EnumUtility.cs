/*
 * Maps enum values to and from display text taken from DescriptionAttribute, falling back to the
 * member name when a member has no description.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace Velledex.Modbus.Common.Utils
{
    public static class EnumUtility
    {
        public static string GetEnumDescription(this System.Enum value)
        {
            // GetField returns null when ToString gives no single member name, such as a combined
            // flags value "Read, Write" or an undefined number like "7"; both fall back to that
            // text.
            System.Reflection.FieldInfo field = value.GetType().GetField(value.ToString());
            if (field == null)
            {
                return value.ToString();
            }

            var attribute = field.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false) as DescriptionAttribute[];
            if (attribute != null && attribute.Length > 0)
            {
                return attribute[0].Description;
            }
            else
            {
                return value.ToString();
            }
        }

        public static T GetValueFromDescription<T>(string description)
        {
            var type = typeof(T);
            if (!type.IsEnum)
            {
                throw new InvalidOperationException();
            }
            foreach (FieldInfo field in type.GetFields())
            {
                // A member with a description matches only by that description, never by its name,
                // while members without one match by name; the first match in field order wins.
                if (Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) is DescriptionAttribute attribute)
                {
                    if (attribute.Description == description)
                    {
                        return (T)field.GetValue(null);
                    }
                }
                else
                {
                    if (field.Name == description)
                    {
                        return (T)field.GetValue(null);
                    }
                }
            }
            // No match returns default(T), the zero value, which looks the same as a member whose
            // value is 0.
            return default(T);
        }
    }
}
