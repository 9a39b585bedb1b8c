/*
 * Turns a collection of waveform view models into a SciChart AnnotationCollection, with one line
 * annotation for each waveform whose concrete type is horizontal or vertical, kept in list order;
 * waveforms of other types are dropped. Conversion is one-way. Failures are logged through the
 * service locator's logger, and the input is handed back unchanged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Graph;
using Velledex.DeviceUI.UidRenderer.View.ItemView.Graphs;
using SciChart.Charting.Visuals.Annotations;

namespace Velledex.DeviceUI.UidRenderer.View.Converters;

/// <summary>
/// A converter that intends to take in a waveform list and convert it to
/// a usable Annotations
/// </summary>
public class WaveformListToAnnotationsConverter : NonSingletonConverterMarkupExtension<WaveformListToAnnotationsConverter>
{
    public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        try
        {
            // A value that is not an ICollection of waveform view models becomes null here, which
            // yields an empty annotation collection rather than an error.
            ICollection<IWaveformViewModel> waveformList = value as ICollection<IWaveformViewModel>;
            AnnotationCollection resultCollection = [];

            if (waveformList != null)
            {
                // Looping over a ToList copy means the loop reads a snapshot, so changes to the
                // source collection during the loop don't break enumeration.
                foreach (IWaveformViewModel waveform in waveformList.ToList())
                {
                    AnnotationBase waveformAnnotation = null;

                    if (waveform is HorizontalWaveFormViewModel)
                    {
                        waveformAnnotation = new HorizontalWaveformLineAnnotationView(waveform);
                    }
                    else if (waveform is VerticalWaveFormViewModel)
                    {
                        waveformAnnotation = new VerticalWaveformLineAnnotationView(waveform);
                    }

                    if (waveformAnnotation != null)
                    {
                        resultCollection.Add(waveformAnnotation);
                    }
                }
            }

            return resultCollection;
        }
        catch (Exception e)
        {
            var logEntry = new Common.RendererLogEntry.ValueConvertersLogEntry("An exception was encountered while converting Annotations Collection.", new List<string>() { "WaveformListToAnnotationsConverter" }, TraceEventType.Error);

            logEntry.ExtendedProperties.Add("Exception", e);

            UidRendererServiceLocator.Instance.Logger.Log(logEntry);

            // Because the original value is returned rather than an empty collection, the binding
            // target receives whatever object was bound when building the annotations fails.
            return value;
        }
    }

    public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return null;
    }
}
