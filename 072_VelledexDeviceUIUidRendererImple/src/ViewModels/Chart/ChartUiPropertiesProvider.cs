/*
 * Assigns chart line colours and vertical-axis limits to the sources of a SourceListViewModel,
 * changing that instance in place. UpdateUiProperties runs AssignLineColor first and then
 * AssignOrUpdateAxisLimits. AssignLineColor rebuilds _colorStorage from the colours the sources
 * already hold, and GetAvailableColor then takes palette colours not in it, so GetAvailableColor
 * relies on that rebuild having run first. Axis limits come from parsed parameter values, and
 * sources whose axes share an ItemId are then widened to a common range.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Attributes;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Chart
{
    /// <summary>
    /// Chart related UI properties.
    /// </summary>
    public class ChartUiPropertiesProvider : IUiPropertiesProvider
    {
        /// <summary>
        /// Store colors used by the chart.
        /// </summary>
        private List<string> _colorStorage;

        private ILogger _logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChartUiPropertiesProvider"/> class.
        /// </summary>
        /// <param name="logger">
        /// The object is being used to log any information 
        /// </param>
        public ChartUiPropertiesProvider(ILogger logger)
        {
            this._logger = logger;
        }
        /// <summary>
        /// Updates its UI properties.
        /// </summary>
        /// <param name="source">The viewmodel whose UI properties need to be updated.</param>
        /// <returns>
        /// The view model with updated UI property values.
        /// </returns>
        public object UpdateUiProperties(object source)
        {
            // Null input or any other type returns null rather than the input.
            SourceListViewModel sourceList = null;
            if (source is SourceListViewModel)
            {
                sourceList = (SourceListViewModel)source;
            }

            if (sourceList == null)
            {
                return null;
            }

            AssignLineColor(sourceList);
            AssignOrUpdateAxisLimits(sourceList);
            return sourceList;
        }

        /// <summary>
        /// This method is to update line color of the sources and their parameters.
        /// </summary>
        /// <param name="sourceList">The source list.</param>
        private void AssignLineColor(SourceListViewModel sourceList)
        {
            // Storage is rebuilt on every call, so a colour counts as taken only while some source
            // currently holds it.
            this._colorStorage = new List<string>();
            var items = sourceList.OrderBy(x => x.Name).ToList();
            foreach (var source in items)
            {
                if (!this.IsInvalidColor(source.LineColor))
                {
                    // "X6" gives at least six uppercase hex digits, for example 0xFF0000 becomes
                    // "FF0000". GetAvailableColor matches by string equality, so only a palette
                    // entry in this exact form is seen as taken.
                    this._colorStorage.Add(source.LineColor.ToString("X6"));
                }
            }

            // Sources are visited in name order, which decides which source receives which free
            // palette colour.
            foreach (var source in sourceList.Where(x => x != null).OrderBy(x => x.Name).ToList())
            {
                if (this.IsInvalidColor(source.LineColor))
                {
                    // GetAvailableColor returns 0 when the palette is exhausted.
                    source.LineColor = this.GetAvailableColor();
                    // index counts every non-null parameter, not only display ones. So the first
                    // parameter takes the source colour and each later display parameter draws a
                    // fresh colour. For example, three display parameters get the source colour,
                    // then the next two free colours.
                    int index = 0;
                    foreach (var param in source.Parameters.Where(x => x != null).ToList())
                    {
                        var displayParam = param as IDisplayParameterViewModel;
                        if (displayParam != null)
                        {
                            if (index != 0)
                            {
                                displayParam.Color = this.GetAvailableColor();
                            }
                            else
                            {
                                displayParam.Color = source.LineColor;
                            }

                            // Clearing the flag keeps the IsInitializing branch below from
                            // overwriting this colour on later calls.
                            displayParam.IsInitializing = false;
                        }

                        index++;
                    }

                    // The cast yields null when the first non-null parameter is not an
                    // IDisplayParameterViewModel, and the source colour is then kept.
                    var firstParameter = source.Parameters.Where(x => x != null).FirstOrDefault() as IDisplayParameterViewModel;
                    if (firstParameter != null)
                    {
                        // The source line ends up with the colour of its first non-null parameter
                        // when that parameter is an IDisplayParameterViewModel.
                        source.LineColor = firstParameter.Color;
                    }
                }
                else if (source.Parameters.Any())
                {
                    // A source that already has a colour passes it only to parameters still
                    // flagged IsInitializing. The flag is left set here.
                    foreach (var parameter in source.Parameters)
                    {
                        var item = parameter as IDisplayParameterViewModel;
                        if (item != null && item.IsInitializing)
                        {
                            item.Color = source.LineColor;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Method to assign the vertical axis limits from the parameter values and to align the limits of sources sharing an axis.
        /// </summary>
        /// <param name="sourceList">The sources whose axis limits are calculated.</param>
        private void AssignOrUpdateAxisLimits(SourceListViewModel sourceList)
        {
            if (sourceList == null)
            {
                return;
            }

            double maximum = 0;
            double minimum = 0;
            // The span of a multi-parameter range is widened by 20% on each side.
            double defaultTolerance = 0.2;

            foreach (ISourceViewModel sourceVM in sourceList)
            {
                // A default axis is always recalculated. An AxisViewModel is recalculated only
                // when both its limits are null. Any display axis whose IsValueFilled is already
                // true is recalculated again.
                bool needsLimits = sourceVM.VerticalAxis is DefaultChartAxisViewModel
                    || (sourceVM.VerticalAxis is AxisViewModel
                        && sourceVM.VerticalAxis.MaximumValue.Data == null
                        && sourceVM.VerticalAxis.MinimumValue.Data == null)
                    || (sourceVM.VerticalAxis is IDisplayAxisViewModel
                        && ((IDisplayAxisViewModel)sourceVM.VerticalAxis).IsValueFilled);
                if (!needsLimits)
                {
                    continue;
                }

                // Reset for each source so limits never carry over from the previous source. With
                // null or no parameters the axis ends up at 0..0.
                maximum = 0;
                minimum = 0;

                // With a single parameter the range runs from zero to twice the value. A value of
                // 5 gives 0..10, and -5 gives -10..0. A zero or unparsable value gives -20..20.
                if (sourceVM.Parameters != null && sourceVM.Parameters.Count == 1)
                {
                    double singleValue = 0;
                    foreach (var parameter in sourceVM.Parameters)
                    {
                        singleValue = parameter != null ? this.GetValue(parameter) : 0;
                    }

                    if (singleValue != 0)
                    {
                        var offset = Math.Abs(singleValue);
                        minimum = singleValue - offset;
                        maximum = singleValue + offset;
                    }
                    else
                    {
                        minimum = -20.0;
                        maximum = 20.0;
                    }
                }

                // Minimum and maximum start at 0, so the range always includes zero. Values 10 and
                // 30 give 0..30, a span of 30, which widens to -6..36. All zeros give 0..100.
                if (sourceVM.Parameters != null && sourceVM.Parameters.Count > 1)
                {
                    foreach (var parameter in sourceVM.Parameters)
                    {
                        var parameterValue = parameter != null ? this.GetValue(parameter) : 0;
                        if (parameterValue > maximum)
                        {
                            maximum = parameterValue;
                        }

                        if (parameterValue < minimum)
                        {
                            minimum = parameterValue;
                        }
                    }

                    if (minimum == 0 && maximum == 0)
                    {
                        maximum = 100.0;
                    }
                    else
                    {
                        var difference = maximum - minimum;
                        minimum -= difference * defaultTolerance;
                        maximum += difference * defaultTolerance;
                    }
                }

                // Limits are written through the attribute type that belongs to each axis kind.
                // Setting IsValueFilled makes a display axis qualify again through the third
                // condition on the next call.
                if (sourceVM.VerticalAxis is DefaultChartAxisViewModel)
                {
                    (sourceVM.VerticalAxis.MaximumValue as DefaultAttributeViewModel).Data = maximum;
                    (sourceVM.VerticalAxis.MinimumValue as DefaultAttributeViewModel).Data = minimum;
                    (sourceVM.VerticalAxis as IDisplayAxisViewModel).IsValueFilled = true;
                }

                if (sourceVM.VerticalAxis is AxisViewModel)
                {
                    (sourceVM.VerticalAxis.MaximumValue as AttributeViewModelFacade).Data = maximum;
                    (sourceVM.VerticalAxis.MinimumValue as AttributeViewModelFacade).Data = minimum;
                    (sourceVM.VerticalAxis as IDisplayAxisViewModel).IsValueFilled = true;
                }
            }

            // Aligning limits only matters with at least two sources.
            if (sourceList.Count <= 1)
            {
                return;
            }

            // Each source widens to the lowest minimum and highest maximum of any source whose
            // axis ItemId has the same string form; pairing with itself changes nothing. Updates
            // happen in list order, so later sources see already widened values. For example, A at
            // 0..10 and B at -5..5 both end at -5..10.
            foreach (ISourceViewModel sourceVM in sourceList)
            {
                if (sourceVM.VerticalAxis == null || sourceVM.VerticalAxis.ItemId == null || sourceVM.VerticalAxis.ItemId.Data == null)
                {
                    continue;
                }

                foreach (ISourceViewModel otherSource in sourceList)
                {
                    if (otherSource.VerticalAxis == null
                        || otherSource.VerticalAxis.ItemId == null
                        || otherSource.VerticalAxis.ItemId.Data == null
                        || sourceVM.VerticalAxis.ItemId.Data.ToString() != otherSource.VerticalAxis.ItemId.Data.ToString())
                    {
                        continue;
                    }

                    double currentMinimum;
                    double otherMinimum;
                    // If either stored minimum does not parse as a double, this source's minimum
                    // is left unchanged.
                    if (otherSource.VerticalAxis.MinimumValue.Data != null
                        && double.TryParse(sourceVM.VerticalAxis.MinimumValue.Data.ToString(), out currentMinimum)
                        && double.TryParse(otherSource.VerticalAxis.MinimumValue.Data.ToString(), out otherMinimum)
                        && otherMinimum < currentMinimum)
                    {
                        if (sourceVM.VerticalAxis is DefaultChartAxisViewModel)
                        {
                            (sourceVM.VerticalAxis.MinimumValue as DefaultAttributeViewModel).Data = otherMinimum;
                        }

                        if (sourceVM.VerticalAxis is AxisViewModel)
                        {
                            (sourceVM.VerticalAxis.MinimumValue as AttributeViewModelFacade).Data = otherMinimum;
                        }
                    }

                    double currentMaximum;
                    double otherMaximum;
                    // The maximum follows the same rule, mirrored.
                    if (otherSource.VerticalAxis.MaximumValue.Data != null
                        && double.TryParse(sourceVM.VerticalAxis.MaximumValue.Data.ToString(), out currentMaximum)
                        && double.TryParse(otherSource.VerticalAxis.MaximumValue.Data.ToString(), out otherMaximum)
                        && otherMaximum > currentMaximum)
                    {
                        if (sourceVM.VerticalAxis is DefaultChartAxisViewModel)
                        {
                            (sourceVM.VerticalAxis.MaximumValue as DefaultAttributeViewModel).Data = otherMaximum;
                        }

                        if (sourceVM.VerticalAxis is AxisViewModel)
                        {
                            (sourceVM.VerticalAxis.MaximumValue as AttributeViewModelFacade).Data = otherMaximum;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Method to get the available color.
        /// </summary>
        /// <returns>The color value, or 0 if no color is available.</returns>
        private uint GetAvailableColor()
        {
            // The palette is copied and every taken colour is removed. The first remaining colour
            // is recorded as taken before it is returned, so successive calls hand out successive
            // colours. With palette [A,B,C] and storage [A], this returns B and storage becomes
            // [A,B].
            List<string> updatedcolorlist = new List<string>(RendererDictionaries.ColorList);
            foreach (var nonavailableColor in this._colorStorage.ToList())
            {
                updatedcolorlist.RemoveAll(x => x == nonavailableColor);
            }

            if (updatedcolorlist.Count > 0)
            {
                this._colorStorage.Add(updatedcolorlist.ElementAt(0));
                // Palette entries are parsed as hexadecimal strings.
                return uint.Parse(updatedcolorlist.ElementAt(0), System.Globalization.NumberStyles.HexNumber); ;
            }

            // A source given 0 is not recoloured on later calls, because IsInvalidColor treats
            // only uint.MaxValue as missing.
            return 0;
        }

        /// <summary>
        /// This method is used to verify whether the given color is not valid one.
        /// </summary>
        /// <param name="linecolor">The line color.</param>
        /// <returns>returns true if it is invalid.</returns>
        private bool IsInvalidColor(uint linecolor)
        {
            // uint.MaxValue is the only value treated as "no colour".
            if (linecolor == uint.MaxValue)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A parameter view model is read through its Value.Data text, and any other object through
        /// ToString. Null data, unparsable text and NaN all yield 0. Parsing uses the current
        /// culture, and infinities pass through unchanged.
        /// </summary>
        private double GetValue(object value)
        {
            double valueBasedDefaultValue = 0;

            try
            {
                string valueText = string.Empty;
                if (value is IParameterViewModel)
                {
                    var param = (IParameterViewModel)value;
                    if (param.Value != null && param.Value.Data != null)
                    {
                        valueText = param.Value.Data.ToString();
                    }
                }
                else if (value != null)
                {
                    valueText = value.ToString();
                }

                valueBasedDefaultValue = 0;
                bool status = double.TryParse(valueText, out valueBasedDefaultValue);

                if (!status || double.IsNaN(valueBasedDefaultValue))
                {
                    return 0;
                }

                return valueBasedDefaultValue;
            }
            catch (Exception ex)
            {
                // An exception is logged through the service locator's logger rather than _logger,
                // and the method then returns 0.
                UidRendererServiceLocator.Instance.Logger.Log(new LogEntry(string.Format("ChartUiProperties Provider:GetValue An exception occurred while updating tickvalues. Exception: {0}.", ex), TraceEventType.Error));
            }

            return 0;
        }
    }
}
