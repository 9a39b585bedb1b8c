using System;
using System.Globalization;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels
{
    /// <summary>
    /// Names the data type a value is converted to.
    /// </summary>
    public class DataTypeIdentifier
    {
        public DataTypeIdentifier(Type type)
        {
            Type = type ?? throw new ArgumentNullException(nameof(type));
        }

        /// <summary>The type values are converted to.</summary>
        public Type Type { get; }
    }

    /// <summary>
    /// Converts values to a data type before they are written to the device.
    /// </summary>
    public class DataTypeConverterPlugin
    {
        private static readonly DataTypeConverterPlugin DefaultInstance = new DataTypeConverterPlugin();

        /// <summary>The shared converter.</summary>
        public static DataTypeConverterPlugin GetDefaultInstance() => DefaultInstance;

        /// <summary>
        /// The value converted to the identified type (invariant culture); null stays null.
        /// </summary>
        public object Convert(object value, DataTypeIdentifier dataTypeIdentifier)
        {
            if (value == null || dataTypeIdentifier.Type.IsInstanceOfType(value))
            {
                return value;
            }

            return System.Convert.ChangeType(value, dataTypeIdentifier.Type, CultureInfo.InvariantCulture);
        }
    }
}
