namespace Velledex.DeviceUI.UidRenderer.View.Converters;

#region references
using System;
using System.Diagnostics;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.Units;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
#endregion

/// <summary>
/// Reads in the Waveform view model and exposes its label
/// </summary>
public class WaveformLabelConverter : MultiBindingConverterMarkupExtension<WaveformLabelConverter>
{
    #region private string constants
    /// <summary>
    /// The LegendLabel of WaveformViewModel ('LegendLabel')
    /// </summary>
    private const string LEGEND_LABEL_PROPERTY = "LegendLabel";

    /// <summary>
    /// The LegendHelp of WaveformViewModel ('LegendHelp')
    /// </summary>
    private const string LEGEND_HELP_PROPERTY = "LegendHelp";

    /// <summary>
    /// The Axis Label ('AxisLabel')
    /// </summary>
    private const string AXIS_LABEL_PROPERTY = "AxisLabel";

    /// <summary>
    /// The Axis Help ('AxisHelp')
    /// </summary>
    private const string AXIS_HELP_PROPERTY = "AxisHelp";

    /// <summary>
    /// The Axis Units ('AxisUnit')
    /// </summary>
    private const string AXIS_UNITS_PROPERTY = "AxisUnit";
    #endregion

    #region public public members
    /// <summary>
    /// If the converter is bound, this method will convert the view model and its property to a string.
    /// </summary>
    /// <param name="values">
    /// The values being passed in from a binding source.  In this usage, the first value is the kind
    /// of property to be resolved from the view model that is the 2nd item, the 3rd item is the template label.
    /// </param>
    /// <param name="targetType">Target type is ignored here.</param>
    /// <param name="parameter">Parameter is ignored here.</param>
    /// <param name="culture">The culture.  It is ignored here.</param>
    /// <returns>The converted value or the default on an exception</returns>
    public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        string result = string.Empty;

        try
        {
            string labelTarget = string.Empty;
            IWaveformViewModel waveformViewModel = null;
            WaveformListViewModel waveformListViewModel = null;
            string templateLabel = string.Empty;

            // Check the first value.  If it is missing,
            // then the converter was not set up correctly, return string.empty
            if (values == null || values.Length < 1 || values[0] == null)
            {
                return result;
            }

            // A missing view model or template label leaves nothing to resolve
            if ((values.Length >= 2 && values[1] == null) || (values.Length == 3 && values[2] == null))
            {
                return result;
            }

            // A non-string first value means the binding asks for nothing this converter knows, so
            // the empty string is returned.
            if (!(values[0] is string))
            {
                return result;
            }

            labelTarget = values[0].ToString();

            if (labelTarget == AXIS_HELP_PROPERTY)
            {
                UidRendererServiceLocator.Instance.Logger.Log(new LogEntry("XXX-" + values[1].GetType().ToString(), TraceEventType.Information));
            }

            // Collect the view model passed together with its template label
            if (values.Length == 3)
            {
                if (values[1] is IWaveformViewModel)
                {
                    waveformViewModel = (IWaveformViewModel)values[1];
                }
                else if (values[1] is WaveformListViewModel)
                {
                    waveformListViewModel = (WaveformListViewModel)values[1];
                    templateLabel = values[2].ToString();
                }
            }

            // Switch on what value is being requested
            switch (labelTarget)
            {
                case LEGEND_LABEL_PROPERTY:
                    if (waveformViewModel != null)
                    {
                        result = waveformViewModel.LegendLabel;
                    }
                    else if (waveformListViewModel != null)
                    {
                        string labelValue = templateLabel;
                        // The loop keeps the template label unless a waveform's LegendLabel equals
                        // it, and a match assigns that same text, so the result is always the
                        // template label.
                        foreach (IWaveformViewModel waveform in waveformListViewModel)
                        {
                            if (waveform.LegendLabel == templateLabel)
                            {
                                labelValue = waveform.LegendLabel;
                            }
                        }

                        result = labelValue;
                    }
                    break;
                case LEGEND_HELP_PROPERTY:
                    if (waveformViewModel != null)
                    {
                        result = GetLegendLabel(waveformViewModel.LegendLabel, waveformViewModel.LegendHelp);
                    }
                    else if (waveformListViewModel != null)
                    {
                        // For help text the template label is replaced by label plus help of the
                        // last waveform whose LegendLabel matches it; with no match the bare
                        // template label is returned.
                        string helpValue = templateLabel;
                        foreach (IWaveformViewModel waveform in waveformListViewModel)
                        {
                            if (waveform.LegendLabel == templateLabel)
                            {
                                helpValue = GetLegendLabel(waveform.LegendLabel, waveform.LegendHelp);
                            }
                        }

                        result = helpValue;
                    }
                    break;
                case AXIS_LABEL_PROPERTY:
                case AXIS_HELP_PROPERTY:
                case AXIS_UNITS_PROPERTY:
                    // Axis text only comes from a single waveform; a waveform list leaves the
                    // result empty.
                    if (waveformViewModel == null)
                    {
                        break;
                    }

                    string axisLabel = string.Empty;
                    string axisHelp = string.Empty;
                    string axisUnits = string.Empty;

                    // A waveform without a vertical axis yields empty label, help and units rather
                    // than failing.
                    if (waveformViewModel is { VerticalAxis: not null })
                    {
                        axisLabel = waveformViewModel.VerticalAxis.Label.Data is not null ?
                            waveformViewModel.VerticalAxis.Label.Data.ToString() : string.Empty;

                        axisHelp = waveformViewModel.VerticalAxis.Help.Data is not null ?
                            waveformViewModel.VerticalAxis.Help.Data.ToString() : string.Empty;

                        // Units are only taken when the data is ArithmeticUnits; any other units
                        // data leaves them empty.
                        if (waveformViewModel.VerticalAxis.Units.Data is ArithmeticUnits units)
                        {
                            axisUnits = units.Value;
                        }
                    }

                    if (labelTarget == AXIS_LABEL_PROPERTY)
                    {
                        result = axisLabel;
                    }
                    else if (labelTarget == AXIS_HELP_PROPERTY)
                    {
                        // Help falls back to the axis label so a tooltip still shows text when no
                        // help is set.
                        result = string.IsNullOrEmpty(axisHelp) ? axisLabel : axisHelp;
                    }
                    else
                    {
                        result = axisUnits;
                    }

                    break;
                default:
                    break;
            }
        }
        catch (Exception excep)
        {
            UidRendererServiceLocator.Instance.Logger.Log(new LogEntry($"WaveformLabelConverter {excep}", TraceEventType.Error));

            return result;
        }

        return result;
    }

    /// <summary>
    /// One-way only; labels are never written back.
    /// </summary>
    public override object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
        return null;
    }
    #endregion

    #region private member
    /// <summary>
    /// Help is appended on a new line only when both parts are set; an empty label drops the help
    /// too. For example, "Pressure" and "Inlet side" give "Pressure", a new line, then "Inlet
    /// side"; an empty label with any help gives the empty string.
    /// </summary>
    private string GetLegendLabel(string label, string help)
    {
        return (string.IsNullOrEmpty(label) ? string.Empty : label) +
                    (string.IsNullOrEmpty(label) || string.IsNullOrEmpty(help) ? string.Empty : Environment.NewLine + help);
    }
    #endregion
}
