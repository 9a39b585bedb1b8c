/*
 * Turns a label-type string plus chart view models from a WPF multi-binding into display text for
 * chart legends, source members, gauges and vertical axes. Convert sorts the bound values into a
 * source, a parameter, or a source list with an id, then picks a branch by label type. Each branch
 * asks ChartLabelsHelper for a label/help pair and returns the label, the help, or both joined by
 * ConcatenateLabelAndHelp. Any exception is logged and yields an empty string, so the bound text
 * goes blank.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Markup;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Chart;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.View.Helpers;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    /// <summary>
    /// A one-way multi-value converter usable directly as a XAML markup extension through its
    /// generic base class.
    /// </summary>
    public class SourceLabelConverter : MultiBindingConverterMarkupExtension<SourceLabelConverter>
    {
        /// <summary>
        /// Label-type keys that the binding passes as values[0]; each branch of Convert compares
        /// against them by exact, case-sensitive string equality.
        /// </summary>
        private const string SourceMemberDescription = "SourceMemberDescription";
        private const string SourceMemberHelp = "SourceMemberHelp";
        private const string LegendLabel = "LegendLabel";
        private const string LegendHelp = "LegendHelp";
        private const string AxisLabel = "AxisLabel";
        private const string AxisHelp = "AxisHelp";
        private const string AxisUnit = "AxisUnit";
        private const string GaugeSourceMemberDescription = "GaugeSourceMemberDescription";
        private const string GaugeSourceMemberHelp = "GaugeSourceMemberHelp";
        private const string GaugeLegendLabel = "GaugeLegendLabel";
        private const string GaugeLegendHelp = "GaugeLegendHelp";

        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                string labelType = string.Empty;
                ParameterViewModel parameterViewModel = null;
                SourceViewModel sourceViewModel = null;
                SourceListViewModel sourceListViewModel = null;
                string id = string.Empty;

                // A null array, or a null in any of the first three slots, yields empty text
                // rather than a partial label.
                if (values == null)
                    return string.Empty;
                if (values.Length >= 1 && values[0] == null)
                    return string.Empty;
                if (values.Length >= 2 && values[1] == null)
                    return string.Empty;
                if (values.Length == 3 && values[2] == null)
                    return string.Empty;
                // The first bound value must be the label-type string; anything else produces no
                // text.
                if (!(values[0] is string))
                    return string.Empty;

                labelType = values[0].ToString();

                // The order of these tests matters: a three-value source-plus-parameter binding
                // sets both models, while a source followed by anything else keeps only the
                // source. A source list is taken only in three-value form, with the third value
                // read as the legend id.
                if (values.Length == 3 && values[1] is SourceViewModel && values[2] is ParameterViewModel)
                {
                    sourceViewModel = (SourceViewModel)values[1];
                    parameterViewModel = (ParameterViewModel)values[2];
                }
                else if ((values.Length == 2 || values.Length == 3) && values[1] is SourceViewModel)
                {
                    sourceViewModel = (SourceViewModel)values[1];
                }
                else if (values.Length == 2 && values[1] is ParameterViewModel)
                {
                    parameterViewModel = (ParameterViewModel)values[1];
                }
                else if (values.Length == 3 && values[1] is SourceListViewModel)
                {
                    sourceListViewModel = (SourceListViewModel)values[1];
                    id = values[2].ToString();
                }

                // Branches are tried in sequence and the first whose label type matches and whose
                // needed model was set returns. An unmatched combination falls through to the
                // empty string at the end.
                if ((labelType == SourceMemberDescription || labelType == SourceMemberHelp) && sourceViewModel != null)
                {
                    var sourceMemberDescription = ChartLabelsHelper.GetSourceMemberDescription(sourceViewModel);
                    return labelType == SourceMemberDescription ? sourceMemberDescription.Label : sourceMemberDescription.Help;
                }

                if ((labelType == LegendLabel || labelType == LegendHelp) && parameterViewModel != null)
                {
                    var trendingChartLegend = ChartLabelsHelper.GetTrendingChartLegend(parameterViewModel);
                    // For legend help, the label and help are joined so the tooltip shows the
                    // label first; see ConcatenateLabelAndHelp.
                    return labelType == LegendLabel ? trendingChartLegend.Label : ConcatenateLabelAndHelp(trendingChartLegend.Label, trendingChartLegend.Help);
                }

                if ((labelType == GaugeLegendLabel || labelType == GaugeLegendHelp) && sourceViewModel != null)
                {
                    // A source with exactly one parameter, whose vertical axis has "YPrimary" as
                    // both its item-id data and its id, is shown with the meter-gauge legend. Any
                    // other source falls back to the trending-chart legend. Both use the parameter
                    // from the three-value form.
                    if (sourceViewModel.Parameters.Count == 1
                        && sourceViewModel.VerticalAxis.ItemId?.Data?.ToString() == "YPrimary"
                        && sourceViewModel.VerticalAxis.Id == "YPrimary")
                    {
                        var meterGaugeLegend = ChartLabelsHelper.GetMeterGaugeLegend(parameterViewModel, true);
                        return labelType == GaugeLegendLabel ? meterGaugeLegend.Label : ConcatenateLabelAndHelp(meterGaugeLegend.Label, meterGaugeLegend.Help);
                    }

                    var trendingChartLegend = ChartLabelsHelper.GetTrendingChartLegend(parameterViewModel);
                    return labelType == GaugeLegendLabel ? trendingChartLegend.Label : ConcatenateLabelAndHelp(trendingChartLegend.Label, trendingChartLegend.Help);
                }

                if ((labelType == GaugeSourceMemberDescription || labelType == GaugeSourceMemberHelp) && sourceViewModel != null)
                {
                    if (sourceViewModel.Parameters.Count == 1
                        && sourceViewModel.VerticalAxis.ItemId?.Data?.ToString() == "YPrimary"
                        && sourceViewModel.VerticalAxis.Id == "YPrimary")
                    {
                        var meterGaugeLegend = ChartLabelsHelper.GetMeterGaugeLegend((ParameterViewModel)sourceViewModel.Parameters[0], false);
                        return labelType == GaugeSourceMemberDescription ? meterGaugeLegend.Label : meterGaugeLegend.Help;
                    }

                    // Reached when the item-id data is "YPrimary" but the axis id differs, so the
                    // gauge-specific source-member description is used instead of the legend.
                    if (sourceViewModel.Parameters.Count == 1
                        && sourceViewModel.VerticalAxis.ItemId?.Data?.ToString() == "YPrimary")
                    {
                        var meterGaugeDescription = ChartLabelsHelper.GetMeterGaugeSourceMemberDescription(sourceViewModel);
                        return labelType == GaugeSourceMemberDescription ? meterGaugeDescription.Label : meterGaugeDescription.Help;
                    }

                    var sourceMemberDescription = ChartLabelsHelper.GetSourceMemberDescription(sourceViewModel);
                    return labelType == GaugeSourceMemberDescription ? sourceMemberDescription.Label : sourceMemberDescription.Help;
                }

                // Searches every parameter of every source for a trending-chart legend whose label
                // equals the id. The last match wins, and if none matches, the id itself is
                // returned as the legend text.
                if ((labelType == LegendLabel || labelType == LegendHelp) && sourceListViewModel != null)
                {
                    string legendText = id;
                    foreach (var source in sourceListViewModel)
                    {
                        foreach (var sourceParameter in source.Parameters)
                        {
                            var trendingChartLegend = ChartLabelsHelper.GetTrendingChartLegend((ParameterViewModel)sourceParameter);
                            if (labelType == LegendLabel && trendingChartLegend.Label == id)
                                legendText = trendingChartLegend.Label;
                            else if (labelType == LegendHelp && trendingChartLegend.Label == id)
                                legendText = ConcatenateLabelAndHelp(trendingChartLegend.Label, trendingChartLegend.Help);
                        }
                    }
                    return legendText;
                }

                if ((labelType == AxisLabel || labelType == AxisHelp || labelType == AxisUnit) && sourceViewModel != null)
                {
                    // AxisLabel and AxisHelp return their own fields; the only remaining accepted
                    // type, AxisUnit, returns the units.
                    var verticalChartAxis = ChartLabelsHelper.GetTrendingChartVerticalAxis(sourceViewModel);
                    if (labelType == AxisLabel)
                        return verticalChartAxis.Label;
                    if (labelType == AxisHelp)
                        return verticalChartAxis.Help;
                    return verticalChartAxis.Units;
                }

                return string.Empty;
            }
            catch (Exception ex)
            {
                // Errors are logged through the service locator rather than rethrown, so a failing
                // label does not break the binding pipeline.
                UidRendererServiceLocator.Instance.Logger.Log(new LogEntry(string.Format("SourceLabelConverter {0}", ex), TraceEventType.Error));
                return string.Empty;
            }
        }

        public override object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // The conversion is one-way; nothing is converted back to the sources.
            return null;
        }

        /// <summary>
        /// Returns an empty string when the label is empty, even if help exists, and returns the
        /// label alone when the help is empty. For example, label "Temp" and help "Inlet" give
        /// "Temp", a newline, then "Inlet".
        /// </summary>
        private string ConcatenateLabelAndHelp(string label, string help)
        {
            string prefix = string.IsNullOrEmpty(label) ? string.Empty : label;
            string suffix = string.IsNullOrEmpty(label) ? string.Empty : (string.IsNullOrEmpty(help) ? string.Empty : Environment.NewLine + help);
            return prefix + suffix;
        }
    }
}
