/*
 * Turns a collection of waveform view models into a new ObservableCollection of SciChart
 * renderable series for a chart binding. Each XY or YT waveform contributes one line series,
 * chosen by its line type and by whether it points at a single coordinate. Any waveform with key
 * points then adds a scatter series right after it. On an exception the error is logged and the
 * original input is returned in place of the series list, and conversion back is not supported.
 */
#region Imports

using Velledex.CCS.Common.Data;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Graph;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.View.ItemView.Graphs;
using SciChart.Charting.Visuals.RenderableSeries;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;

#endregion Imports

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    public class WaveformListToRenderableSeriesConverter : NonSingletonConverterMarkupExtension<WaveformListToRenderableSeriesConverter>
    {
        #region IValueConverter Methods

        public override object Convert(object value,
                                       Type targetType,
                                       object parameter,
                                       CultureInfo culture)
        {
            // Any value that is not an ICollection of waveform view models, including null, leaves
            // the result empty rather than failing.
            var collection = value as ICollection<IWaveformViewModel>;
            var result = new ObservableCollection<IRenderableSeries>();
            try
            {
                if (collection != null)
                {
                    // The loop runs over a ToList copy, so changes to the source collection made
                    // during the loop do not affect the enumeration.
                    using (var enumerator = collection.ToList().GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            var waveform = enumerator.Current;
                            BaseRenderableSeries waveFormSeries = null;

                            // Waveforms of other view model types get no line series, though they
                            // can still get a key point series below.
                            if (waveform is XyWaveFormViewModel || waveform is YtWaveFormViewModel)
                            {
                                // The transparent line type is checked first, so a transparent XY
                                // waveform pointing at a single coordinate still gets the
                                // transparent series.
                                if (waveform.LineType == LineTypeEnum.Transparent)
                                {
                                    waveFormSeries = new WaveformTransparentLineTypeRenderableDataSeries(waveform);
                                }
                                else
                                {
                                    var xYWaveForm = waveform as XyWaveFormViewModel;

                                    // Only XY waveforms can take the point marker series; a YT
                                    // waveform fails the cast and gets the plain fast series.
                                    if (xYWaveForm != null && xYWaveForm.IsPointingToASingleCoordinate)
                                    {
                                        waveFormSeries = new WaveformFastRenderableDataSeriesWithPointMarkerView(waveform);
                                    }
                                    else
                                    {
                                        waveFormSeries = new WaveformFastRenderableDataSeriesView(waveform);
                                    }
                                }

                                result.Add(waveFormSeries);
                            }

                            // Checked for every waveform, not only XY and YT ones, and a null
                            // KeyPoints counts as empty. For example, a solid XY waveform with
                            // three key points adds two entries: its line series, then one scatter
                            // series.
                            if (waveform.KeyPoints != null && waveform.KeyPoints.Count > 0)
                            {
                                result.Add(new WaveformKeyPointXyScatterRenderableSeriesView(waveform));
                            }
                        }
                    }
                }

                return result;
            }
            catch (Exception e)
            {
                var logEntry = new ValueConvertersLogEntry("An exception was encountered while converting AxisViewModel Collection.",
                                                           new List<string> { "AxisViewModelCollectionToSciChartAxisCollectionConverter" },
                                                           System.Diagnostics.TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", e);
                UidRendererServiceLocator.Instance.Logger.Log(logEntry);
                // Returning the input instead of the partly built list means the binding target
                // receives the raw waveform collection after a failure.
                return value;
            }
        }

        public override object ConvertBack(object value,
                                           Type targetType,
                                           object parameter,
                                           CultureInfo culture)
        {
            // Conversion is one way, so any attempt to write back throws.
            throw new NotSupportedException();
        }

        #endregion IValueConverter Methods
    }
}
