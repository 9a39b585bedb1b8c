using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    /// <summary>
    /// Convert item state to boolean for xaml use
    /// </summary>
    public class StateToBoolConverter : IValueConverter
    {
        /// <summary>
        /// Convert value
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ItemState state;
            // Null means no state, which is treated as false.
            if (value == null)
            {
                return false;
            }

            // Parsing ToString lets both the enum value and its name as a string work. A numeric
            // string also parses, even when no named member has that number.
            if (Enum.TryParse<ItemState>(value.ToString(), out state))
            {
                // True only for states from New through OverwriteCancellation, using the enum's
                // declared numeric order. Inserting or reordering ItemState members changes which
                // states count as true.
                if (state >= ItemState.New && state <= ItemState.OverwriteCancellation)
                {
                    return true;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Normally Called to convert back.  No Implemented.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
