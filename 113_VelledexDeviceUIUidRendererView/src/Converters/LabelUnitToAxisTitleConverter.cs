/*
 * Builds a chart axis title from a multi-binding whose first value is the label and optional
 * second value is the unit. Convert turns the label into text when it arrives as an attribute view
 * model facade. It then takes the unit from one of three unit types, either directly or through an
 * attribute view model's Data. Only a non-empty string unit is appended in parentheses, so label
 * "Speed" with unit "rpm" gives "Speed (rpm)".
 */
namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;

    using Velledex.CCS.Common.Data.Units;
    using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    /// <summary>
    /// Defines the <see cref="LabelUnitToAxisTitleConverter" />
    /// </summary>
    public class LabelUnitToAxisTitleConverter : MultiBindingConverterMarkupExtension<LabelUnitToAxisTitleConverter>
    {
        /// <summary>
        /// A null label gives an empty caption; any other first value is formatted with its own
        /// ToString.
        /// </summary>
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var caption = string.Empty;
            var attrVmFacade = values[0];
            var unit = values.Length > 1 ? values[1] : string.Empty;
            // An unset unit binding is treated as no unit.
            if (unit == DependencyProperty.UnsetValue)
            {
                unit = string.Empty;
            }

            if (attrVmFacade is AttributeViewModelFacade)
            {
                var label = (attrVmFacade as AttributeViewModelFacade).Data;
                attrVmFacade = label != null ? label.ToString() : string.Empty;
            }

            // Each unit type contributes its Value; UndescribedUnits values are turned into text
            // with ToString.
            if (unit is TimeValueUnits)
            {
                unit = ((TimeValueUnits)unit).Value;
            }
            else if (unit is ArithmeticUnits)
            {
                unit = ((ArithmeticUnits)unit).Value;
            }
            else if (unit is UndescribedUnits)
            {
                var undefinedValue = ((UndescribedUnits)unit).Value;
                unit = undefinedValue.ToString();
            }
            else if (unit is IAttributeViewModel)
            {
                var unitData = ((IAttributeViewModel)unit).Data;
                if (unitData == null)
                {
                    unit = string.Empty;
                }
                else
                {
                    if (unitData is TimeValueUnits)
                    {
                        unit = ((TimeValueUnits)unitData).Value;
                    }

                    // These checks are separate rather than chained, so when Data is none of the
                    // three unit types, the unit stays the view model object and no unit is shown.
                    if (unitData is ArithmeticUnits)
                    {
                        unit = ((ArithmeticUnits)unitData).Value;
                    }

                    if (unitData is UndescribedUnits)
                    {
                        var undefinedValue = ((UndescribedUnits)unitData).Value;
                        unit = undefinedValue.ToString();
                    }
                }
            }
            else
            {
                // Any other unit, including a plain string or the empty default from a one-value
                // binding, is cleared here, so such units never reach the caption.
                unit = string.Empty;
            }
            
            if (attrVmFacade != null)
            {
                if (unit is string && !string.IsNullOrEmpty((string)unit))
                {
                    caption = string.Format("{0} ({1})", attrVmFacade, unit);
                }
                else
                {
                    caption = string.Format("{0}", attrVmFacade);
                }
            }
            
            return caption;
        }

        /// <summary>
        /// No reverse conversion is done; null is returned.
        /// </summary>
        public override object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return default(object[]);
        }
    }
}
