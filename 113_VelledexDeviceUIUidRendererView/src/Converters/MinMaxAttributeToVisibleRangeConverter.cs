/*
 * Builds a SciChart DoubleRange from min and max attribute values, and writes a range edited on
 * the chart back into those attributes. Convert expects four bound values in order: min value, max
 * value, min attribute view model and max attribute view model. It keeps the two view models in
 * fields because ConvertBack needs them, so Convert must run on the same instance first.
 * ConvertBack sends modifiable attributes new values through SetDataAsync; other attributes get
 * their Data set directly.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows.Data;
using Velledex.CCS.Async;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Attributes;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using SciChart.Data.Model;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    /// <summary>
    ///     Converter for conversion of max and min attributes to VisibleRange attributes and vice-versa
    /// </summary>
    public class MinMaxAttributeToVisibleRangeConverter : IMultiValueConverter
    {
        /// <summary>
        /// Overwritten by every Convert call, so one instance shared by several bindings writes
        /// back to whichever attributes it converted last.
        /// </summary>
        private IAttributeViewModel yAxisMinAttr;
        private IAttributeViewModel yAxisMaxAttr;

        /// <summary>
        /// The values array must have at least four entries, because indexes 0 to 3 are read.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Defaults give a 0 to 100 range.
            var rangeMinimum = 0.0d;
            var rangeMaximum = 100d;
            var maxAttrValue = values[1];
            var minAttrValue = values[0];
            yAxisMinAttr = values[2] as IAttributeViewModel;
            yAxisMaxAttr = values[3] as IAttributeViewModel;
            double parsedAxisYMinAttr;
            if (minAttrValue != null)
            {
                // Parsing uses ToString and the current culture, not the culture argument. Text
                // that does not parse gives a minimum of 0, while a missing or unparseable maximum
                // keeps 100.
                if (double.TryParse(minAttrValue.ToString(), out parsedAxisYMinAttr))
                    rangeMinimum = parsedAxisYMinAttr;

                else
                    rangeMinimum = 0.0d;
            }
            double parsedAxisYMaxAttr;
            if (maxAttrValue != null)
            {
                if (double.TryParse(maxAttrValue.ToString(), out parsedAxisYMaxAttr))
                    rangeMaximum = parsedAxisYMaxAttr;

            }
            // A reversed pair is swapped so the range is always ordered, for example min 80 and
            // max 20 become 20 to 80.
            if (rangeMinimum > rangeMaximum)
            {
                var previousMaximum = rangeMaximum;
                rangeMaximum = rangeMinimum;
                rangeMinimum = previousMaximum;
            }
            return new DoubleRange(rangeMinimum, rangeMaximum);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Anything other than a DoubleRange returns null and leaves both attributes untouched.
            var visibleRangeValue = value as DoubleRange;
            IModifiableAttributeViewModel maxModAttr = null, minModAttr = null;

            if (visibleRangeValue == null)
                return null;

            if (yAxisMinAttr is IModifiableAttributeViewModel)
            {
                minModAttr = yAxisMinAttr as IModifiableAttributeViewModel;
                // The double goes through ToString and float.Parse, so the stored value has float
                // precision.
                var viewMinAttrValue = new AttributeValue("ViewMin", float.Parse(visibleRangeValue.Min.ToString()));

                // The write is started on a task and not awaited, so ConvertBack returns before
                // the attribute is updated.
                Task.Factory.StartNew(async () => await minModAttr.SetDataAsync(viewMinAttrValue)).FireAndForget();
            }
            else
            {
                ((DefaultAttributeViewModel)yAxisMinAttr).Data = visibleRangeValue.Min;
            }
            if (yAxisMaxAttr is IModifiableAttributeViewModel)
            {
                maxModAttr = yAxisMaxAttr as IModifiableAttributeViewModel;
                var viewMaxAttrValue = new AttributeValue("ViewMax", float.Parse(visibleRangeValue.Max.ToString()));

                Task.Factory.StartNew(async () => await maxModAttr.SetDataAsync(viewMaxAttrValue)).FireAndForget();
            }
            else
            {
                // A max attribute that is neither modifiable nor a DefaultAttributeViewModel is
                // left unchanged.
                var defaultMaxAttr = yAxisMaxAttr as DefaultAttributeViewModel;
                if (defaultMaxAttr != null)
                    defaultMaxAttr.Data = visibleRangeValue.Max;
            }
            // Null is returned on every path, so the attributes are updated only by the side
            // effects above.
            return null;
        }
    }
}
