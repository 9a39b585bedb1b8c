/*
 * Builds the chart contents of a SciChartSurface from a collection of waveform view models
 * supplied through the WaveformList attached property. When that property changes,
 * OnWaveformListChanged stores the surface in the static graphView field and clears its series. It
 * then refills the shared color and line-type pools with SetNeeds and hands each visible, valid
 * waveform to one of four Add methods chosen by its concrete view-model class. Those methods
 * create SciChart renderable series whose data, stroke, dash pattern and thickness are WPF
 * bindings to the view model, so later property changes flow through converters into the chart.
 * Default colors and patterns come from pools that shrink as waveforms claim explicit values, so
 * SetNeeds must run before any Add method in the same pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.CCS.Common.Data;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using System.Collections.ObjectModel;
using System.Windows.Data;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Graph;
using Velledex.DeviceUI.UidRenderer.View.Converters;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.PointMarkers;
using SciChart.Charting.Visuals.RenderableSeries;

namespace Velledex.DeviceUI.UidRenderer.View.Helpers
{
    /// <summary>
    /// All state here is static, so every surface using the attached property shares graphView and
    /// both pools rather than getting its own copies.
    /// </summary>
    public class SciChartGraphsHelper
    {
        /// <summary>
        /// Surface being rebuilt in the current pass; every Add method writes into its
        /// RenderableSeries, so it holds whichever surface changed most recently.
        /// </summary>
        private static SciChartSurface? graphView;
        private const string Xadress = "XPrimary";
        private const string Yadress = "YPrimary";

        /// <summary>
        /// Palette of default colors, refilled by SetNeeds on each rebuild; GetColorValue removes
        /// colors claimed explicitly and indexes what remains by waveform position.
        /// </summary>
        static List<uint> ColorList;

        /// <summary>
        /// Pool of default dash patterns, refilled by SetNeeds; GetLineStroke removes patterns
        /// already set on a waveform and hands out the rest by position.
        /// </summary>
        static List<LineTypeEnum> LineTypeList;

        /// <summary>
        /// Attached property holding the waveform collection; its default is null, and replacing
        /// the value, not editing the collection's items, runs OnWaveformListChanged.
        /// </summary>
        public static readonly DependencyProperty WaveformListProperty =
            DependencyProperty.RegisterAttached("WaveformList", typeof(ObservableCollection<IWaveformViewModel>),
                typeof(SciChartGraphsHelper), new PropertyMetadata(OnWaveformListChanged));

        /// <summary>
        /// SetCurrentValue changes the value without replacing a binding already set on the
        /// property, so a XAML binding keeps working after code assigns a new list.
        /// </summary>
        public static void SetWaveformList(DependencyObject d, ObservableCollection<IWaveformViewModel> m)
        {
            d.SetCurrentValue(WaveformListProperty, m);
        }

        /// <summary>
        /// Rebuilds every series of the surface from the new list. It runs only when the property
        /// value is replaced; adding or removing items in the same collection does not call it,
        /// since no CollectionChanged handler is attached here.
        /// </summary>
        private static void OnWaveformListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Timing covers clearing and rebuilding the series but stops before the axes are
            // invalidated.
            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();
            
            UidRendererServiceLocator.Instance.Logger.Log(
                    new UidRendererLogEntry("GraphLog OnWaveformListChanged", System.Diagnostics.TraceEventType.Information));
            try
            {
                // The cast passes null through, so clearing the property simply leaves an empty
                // chart.
                var waveformList = (ObservableCollection<IWaveformViewModel>)e.NewValue;
                // Any object other than a SciChartSurface yields null here; nothing is drawn and
                // the shared field is set to null.
                graphView = d as SciChartSurface;

                // Old series are removed before the list is checked, so a null or empty list
                // leaves a blank chart rather than the previous waveforms.
                if (graphView != null && graphView.RenderableSeries != null)
                    graphView.RenderableSeries.Clear();

                if (waveformList != null && waveformList.Count > 0 && graphView != null)
                {
                    // Position among the drawn waveforms, used to pick default color and dash
                    // pattern. Hidden or invalid waveforms are skipped before it increments, so
                    // they take no slot, but a waveform of an unmatched class still advances it.
                    int counter = 0;
                    // Set Color List and LineType List Needs
                    SetNeeds();

                    // Iterates a snapshot copy so changes to the collection during the loop cannot
                    // break enumeration. The pools refilled just above must exist here, because
                    // GetColorValue and GetLineStroke read and shrink them.
                    foreach (var waveform in waveformList.ToList())
                    {
                        if (!waveform.Visibility || !waveform.Validity)
                            continue;

                        // Dispatch is by concrete class, and each Add method casts again and
                        // returns on null, so only these four classes produce series.
                        if (waveform is YtWaveFormViewModel)
                            AddYtWaveForm(waveform as IYtWaveformViewModel, counter);

                        else if (waveform is XyWaveFormViewModel)
                            AddXyWaveform(waveform as IXyWaveformViewModel, counter);

                        else if (waveform is HorizontalWaveFormViewModel)
                            AddHorizontalWaveform(waveform as IHorizontalWaveformViewModel, counter);

                        else if (waveform is VerticalWaveFormViewModel)
                            AddVerticalWaveform(waveform as IVerticalWaveformViewModel, counter);

                        counter++;
                    }

                    // Alternates Y axis sides in collection order: with three axes the first and
                    // third are placed left and the second right.
                    if (graphView.YAxes != null && graphView.YAxes.Count > 0)
                    {
                        bool alignRight = false;
                        foreach (var t in graphView.YAxes.ToList())
                        {
                            t.AxisAlignment = (!alignRight) ? AxisAlignment.Left : AxisAlignment.Right;
                            alignRight = !alignRight;
                        }
                    }
                }

                // Logged under the DeviceScreenPerformance category, apart from the plain
                // information entry written at the start.
                stopwatch.Stop();
                var elapsed_time = stopwatch.ElapsedMilliseconds;
                UidRendererServiceLocator.Instance.Logger.Log(
                    new UidRendererLogEntry(
                        $"OnWaveformListChanged processing: {elapsed_time} ms.",
                        new List<string>() { "DeviceScreenPerformance" },
                        System.Diagnostics.TraceEventType.Information));

                // Also reached when the list was null or empty, so a cleared surface still gets
                // its axes refreshed.
                if (graphView == null)
                    return;

                // Axes are invalidated and notified only after all series exist, so their layout
                // reflects the new series and the left/right alignment set above.
                IAxis? xaxis = graphView.XAxis;

                if (xaxis != null)
                    xaxis.InvalidateElement();

                if (graphView.YAxes != null)
                {
                    foreach (var axis in graphView.YAxes)
                    {
                        axis.InvalidateElement();
                    }
                }

                graphView.NotifyAxes();
            }
            catch (Exception ex)
            {
                // Any failure, including one thrown midway through building, is logged and
                // swallowed; series added before it stay on the chart.
                UidRendererServiceLocator.Instance.Logger.Log(
                    new UidRendererLogEntry(
                        $"Error on Rendering Graph {ex}",
                        System.Diagnostics.TraceEventType.Error));
            }
        }

        /// <summary>
        /// Recreates both pools from scratch once per rebuild, so removals made by GetColorValue
        /// and GetLineStroke last only for one pass.
        /// </summary>
        private static void SetNeeds()
        {
            // Fifteen entries; with no explicit colors claimed, positions 0 to 14 receive them in
            // order and position 15 onward receives 0 from GetColorValue.
            ColorList = new List<uint> {
                0xFF0000,//      RED         = FF0000,
                0x008000,//      GREEN       = 008000,
                0x0000FF,//      BLUE        = 0000FF,
                0x800080,//      PURPLE      = 800080,
                0xFF00FF,//      FUSCHIA     = FF00FF,
                0x808000,//      OLIVE       = 808000,
                0x800000,//      MAROON      = 800000,
                0x000080,//      NAVY        = 000080,
                0x008080,//      TEAL        = 008080,
                0xFFA500,//      ORANGE      = FFA500,
                0x00FFFF,//      CYAN        = 00FFFF,
                0x00FF00,//      LIME        = 00FF00,
                0xFFFF00,//      YELLOW      = FFFF00,
                0x808080,//      GREY        = 808080,
                0xFFFFFF,//      WHITE       = FFFFFF,
            };

            // Ten patterns; the last equals the value GetLineStroke treats as unset, so the
            // waveform given it still reads as unset on a later call.
            LineTypeList = new List<LineTypeEnum>{
                LineTypeEnum.LINE_SOLID_PATTERN,
                LineTypeEnum.LINE_DASH_PATTERN,
                LineTypeEnum.LINE_DOT_PATTERN,
                LineTypeEnum.LINE_DASHDOT_PATTERN,
                LineTypeEnum.LINE_WIDEDASH_PATTERN,
                LineTypeEnum.LINE_WIDEDOT_PATTERN,
                LineTypeEnum.LINE_WIDESHORTDASH_PATTERN,
                LineTypeEnum.LINE_LONGDASH_PATTERN,
                LineTypeEnum.LINE_DASHDOTDOT_PATTERN,
                LineTypeEnum.LINE_DASHDOTDOTDOT_PATTERN,
            };
        }

        /// IYtWaveformViewModel
        private static void AddYtWaveForm(IYtWaveformViewModel yt, int counter)
        {
            UidRendererServiceLocator.Instance.Logger.Log(new UidRendererLogEntry("GraphLog Adding YT WF", System.Diagnostics.TraceEventType.Information));
            // Only the concrete class is handled; any other implementation of the interface
            // returns here and draws nothing.
            var viewModel = yt as YtWaveFormViewModel;

            if (viewModel == null)
                return;

            // An invalid line type means points only: the else branch draws a marker scatter
            // series instead of a connected line.
            if (viewModel.LineType != LineTypeEnum.LINE_INVALID_PATTERN)
            {
                // add data series
                var waveform = new FastLineRenderableSeries
                {
                    DataContext = viewModel,
                    YAxisId = viewModel.VerticalAxis.Id,
                    XAxisId = viewModel.HorizontalAxis.Id
                };

                // The converter receives values in the order the bindings are added, so reordering
                // them changes what each position holds; a change to any of the six properties
                // reruns the conversion.
                var dpYMultiBinding = new MultiBinding();
                dpYMultiBinding.Bindings.Add(new Binding("DataPointYValueList")
                {
                    Source = viewModel,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
                dpYMultiBinding.Bindings.Add(new Binding("XIncrement")
                {
                    Source = viewModel,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
                dpYMultiBinding.Bindings.Add(new Binding("XInitial")
                {
                    Source = viewModel,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
                dpYMultiBinding.Bindings.Add(new Binding("NumberOfPoints")
                {
                    Source = viewModel,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
                dpYMultiBinding.Bindings.Add(new Binding("LegendLabel")
                {
                    Source = viewModel,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
                dpYMultiBinding.Bindings.Add(new Binding("Help")
                {
                    Source = viewModel,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });

                dpYMultiBinding.Converter = new ObjectToDataSeriesConverterYT();
                dpYMultiBinding.NotifyOnSourceUpdated = true;
                dpYMultiBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

                // Binding the data series lets a later change to any bound property replace the
                // series data without rebuilding the surface.
                waveform.SetBinding(BaseRenderableSeries.DataSeriesProperty, dpYMultiBinding);

                //Line Color
                var lineStrokeBindObject = GetColor(viewModel, counter);
                // GetColor writes the resolved color back into LineColor and binds to that
                // property, so the stroke follows later LineColor changes.
                waveform.SetBinding(BaseRenderableSeries.StrokeProperty, lineStrokeBindObject);

                //Line Type
                var lineTypeBindObject = GetLineStroke(viewModel, counter);
                // GetLineStroke may likewise assign a pooled pattern to LineType before binding
                // the dash array to it.
                waveform.SetBinding(BaseRenderableSeries.StrokeDashArrayProperty, lineTypeBindObject);

                //Emphasis
                var emphasisBindObject = new Binding
                {
                    Source = viewModel,
                    Path = new PropertyPath("Emphasis"),
                    Converter = new EmphasisToThicknessConverter(),
                };
                // Thickness follows Emphasis through EmphasisToThicknessConverter, so changing
                // emphasis restyles the line in place.
                waveform.SetBinding(BaseRenderableSeries.StrokeThicknessProperty, emphasisBindObject);

                // Add Renderable Series
                graphView.RenderableSeries.Add(waveform);
            }
            else
            {
                // add data series
                var waveform = new XyScatterRenderableSeries();
                waveform.DataContext = viewModel;
                waveform.YAxisId = viewModel.VerticalAxis.Id;
                waveform.XAxisId = viewModel.HorizontalAxis.Id;
                waveform.DrawNaNAs = LineDrawMode.FastLine;
                // This overload returns a plain Color and does not write back to LineColor, unlike
                // the Binding overload used in the line branch.
                var markerStroke = GetColor(viewModel.LineColor, counter);   // Load color
                // 5x5 ellipse markers, filled and outlined in the same color, mark each data
                // point.
                waveform.PointMarker = new EllipsePointMarker
                {
                    Width = 5,
                    Height = 5,
                    Stroke = markerStroke,
                    Fill = markerStroke,
                    StrokeThickness = 3
                };

                // add data series
                var mdpYMultiBinding = new MultiBinding();
                // Same six properties and the same converter as the line branch, so line and
                // scatter YT waveforms read their data identically.
                mdpYMultiBinding.Bindings.Add(new Binding("DataPointYValueList")
                {
                    Source = viewModel,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
                mdpYMultiBinding.Bindings.Add(new Binding("XIncrement")
                {
                    Source = viewModel,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
                mdpYMultiBinding.Bindings.Add(new Binding("XInitial")
                {
                    Source = viewModel,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
                mdpYMultiBinding.Bindings.Add(new Binding("NumberOfPoints")
                {
                    Source = viewModel,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
                mdpYMultiBinding.Bindings.Add(new Binding("LegendLabel")
                {
                    Source = viewModel,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
                mdpYMultiBinding.Bindings.Add(new Binding("Help")
                {
                    Source = viewModel,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });

                mdpYMultiBinding.Converter = new ObjectToDataSeriesConverterYT();
                mdpYMultiBinding.NotifyOnSourceUpdated = true;
                mdpYMultiBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

                waveform.SetBinding(BaseRenderableSeries.DataSeriesProperty, mdpYMultiBinding);

                // A binding with a fixed Color source and no path: the stroke is the color
                // resolved now and does not follow later LineColor changes.
                var b = new Binding()
                {
                    Source = markerStroke,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };


                waveform.SetBinding(BaseRenderableSeries.StrokeProperty, b);

                // Add Renderable Series
                graphView.RenderableSeries.Add(waveform);
            }

            // Key points become an extra marker-only series on the same axes whenever the
            // key-point X list exists, whichever branch drew the main waveform.
            if (viewModel.KeyPointXValueList != null)
            {
                // In the line branch GetColor already stored the resolved color in LineColor, so
                // this call sees a non-unset value, treats it as explicit and removes it from the
                // palette; in either branch the key points match the main series color.
                var markerStroke = GetColor(viewModel.LineColor, counter);
                var waveform = new XyScatterRenderableSeries
                {
                    XAxisId = viewModel.HorizontalAxis.Id,
                    YAxisId = viewModel.VerticalAxis.Id,
                    PointMarker = new EllipsePointMarker
                    {
                        Height = 5,
                        Width = 5,
                        Fill = markerStroke,
                        Stroke = markerStroke,
                        StrokeThickness = 3
                    },
                };

                // Key points use three bindings and the general ObjectToDataSeriesConverter,
                // pairing the key-point X and Y lists with the point count.
                var dPYMultiBinding = new MultiBinding();
                dPYMultiBinding.Bindings.Add(new Binding("KeyPointXValueList")
                {
                    Source = viewModel
                });
                dPYMultiBinding.Bindings.Add(new Binding("KeyPointYValueList")
                {
                    Source = viewModel
                });
                dPYMultiBinding.Bindings.Add(new Binding("NumberOfPoints")
                {
                    Source = viewModel
                });

                dPYMultiBinding.Converter = new ObjectToDataSeriesConverter();
                dPYMultiBinding.NotifyOnSourceUpdated = true;
                //keypoint waveform
                dPYMultiBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                waveform.SetBinding(BaseRenderableSeries.DataSeriesProperty, dPYMultiBinding);

                //// Add Renderable Series
                graphView.RenderableSeries.Add(waveform);
            }
        }
        /// <summary>
        /// Same structure as AddYtWaveForm, but X values come from DataPointXValueList and the data
        /// passes through ObjectToDataSeriesConverter instead of the YT converter.
        /// </summary>
        private static void AddXyWaveform(IXyWaveformViewModel xyWaveform, int counter)
        {
            UidRendererServiceLocator.Instance.Logger.Log(new UidRendererLogEntry("GraphLog Adding XY WF", System.Diagnostics.TraceEventType.Information));
            var viewModel = xyWaveform as XyWaveFormViewModel;

            if (viewModel == null)
                return;

            // An invalid line type again selects markers-only drawing.
            if (viewModel.LineType != LineTypeEnum.LINE_INVALID_PATTERN)
            {
                // add data series
                var waveform = new FastLineRenderableSeries
                {
                    DataContext = viewModel,
                    YAxisId = viewModel.VerticalAxis.Id,
                    XAxisId = viewModel.HorizontalAxis.Id,
                    DrawNaNAs = LineDrawMode.FastLine
                };

                // Five bindings in fixed order, X list, Y list, point count, legend label and help
                // text, which the converter receives in that order.
                var dpMultiBinding = new MultiBinding();
                dpMultiBinding.Bindings.Add(new Binding("DataPointXValueList")
                {
                    Source = viewModel,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
                dpMultiBinding.Bindings.Add(new Binding("DataPointYValueList")
                {
                    Source = viewModel,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
                dpMultiBinding.Bindings.Add(new Binding("NumberOfPoints")
                {
                    Source = viewModel,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
                dpMultiBinding.Bindings.Add(new Binding("LegendLabel")
                {
                    Source = viewModel,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
                dpMultiBinding.Bindings.Add(new Binding("Help")
                {
                    Source = viewModel,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });

                dpMultiBinding.Converter = new ObjectToDataSeriesConverter();
                dpMultiBinding.NotifyOnSourceUpdated = true;

                waveform.SetBinding(BaseRenderableSeries.DataSeriesProperty, dpMultiBinding);

                //Line Color
                var lineStrokeBindObject = GetColor(viewModel, counter);
                waveform.SetBinding(BaseRenderableSeries.StrokeProperty, lineStrokeBindObject);

                //Line Type
                var lineTypeBindObject = GetLineStroke(viewModel, counter);
                waveform.SetBinding(BaseRenderableSeries.StrokeDashArrayProperty, lineTypeBindObject);

                //Emphasis
                var emphasisBindObject = new Binding
                {
                    Source = viewModel,
                    Path = new PropertyPath("Emphasis"),
                    Converter = new EmphasisToThicknessConverter(),
                };
                waveform.SetBinding(BaseRenderableSeries.StrokeThicknessProperty, emphasisBindObject);

                //// Add Renderable Series
                graphView.RenderableSeries.Add(waveform);
            }
            else
            {
                // add data series
                var waveform = new XyScatterRenderableSeries
                {
                    DataContext = viewModel,
                    YAxisId = viewModel.VerticalAxis.Id,
                    XAxisId = viewModel.HorizontalAxis.Id,
                    DrawNaNAs = LineDrawMode.FastLine
                };

                // Resolved as a plain Color for the markers; the GetColor call further down binds
                // the stroke to LineColor and writes the resolved value back.
                var markerStroke = GetColor(viewModel.LineColor, counter);   // Load color

                waveform.PointMarker = new EllipsePointMarker()
                {
                    Width = 5,
                    Height = 5,
                    Stroke = markerStroke,
                    Fill = markerStroke,
                    StrokeThickness = 3
                };

                // add data series
                var mdpMultiBinding = new MultiBinding();
                mdpMultiBinding.Bindings.Add(new Binding("DataPointXValueList")
                {
                    Source = viewModel,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
                mdpMultiBinding.Bindings.Add(new Binding("DataPointYValueList")
                {
                    Source = viewModel,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
                mdpMultiBinding.Bindings.Add(new Binding("NumberOfPoints")
                {
                    Source = viewModel,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
                mdpMultiBinding.Bindings.Add(new Binding("LegendLabel")
                {
                    Source = viewModel,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });
                mdpMultiBinding.Bindings.Add(new Binding("Help")
                {
                    Source = viewModel,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });

                mdpMultiBinding.Converter = new ObjectToDataSeriesConverter();
                mdpMultiBinding.NotifyOnSourceUpdated = true;


                waveform.SetBinding(BaseRenderableSeries.DataSeriesProperty, mdpMultiBinding);

                // This call stores the resolved color in LineColor, which the key-point block
                // below then reads as explicit, so markers, stroke and key points share one color.
                var b = GetColor(viewModel, counter);

                waveform.SetBinding(BaseRenderableSeries.StrokeProperty, b);

                //// Add Renderable Series
                graphView.RenderableSeries.Add(waveform);
            }

            // Key points for XY waveforms follow the same rule as for YT ones: present whenever
            // the key-point X list is non-null.
            if (viewModel.KeyPointXValueList != null)
            {
                var markerStroke = GetColor(viewModel.LineColor, counter);
                var waveform = new XyScatterRenderableSeries
                {
                    XAxisId = viewModel.HorizontalAxis.Id,
                    YAxisId = viewModel.VerticalAxis.Id,
                    PointMarker = new EllipsePointMarker
                    {
                        Height = 5,
                        Width = 5,
                        Fill = markerStroke,
                        Stroke = markerStroke,
                        StrokeThickness = 3
                    },
                };

                var dPYMultiBinding = new MultiBinding();
                dPYMultiBinding.Bindings.Add(new Binding("KeyPointXValueList")
                {
                    Source = viewModel
                });
                dPYMultiBinding.Bindings.Add(new Binding("KeyPointYValueList")
                {
                    Source = viewModel
                });
                dPYMultiBinding.Bindings.Add(new Binding("NumberOfPoints")
                {
                    Source = viewModel
                });

                dPYMultiBinding.Converter = new ObjectToDataSeriesConverter();
                dPYMultiBinding.NotifyOnSourceUpdated = true;
                //keypoint waveform
                waveform.SetBinding(BaseRenderableSeries.DataSeriesProperty, dPYMultiBinding);

                //// Add Renderable Series
                graphView.RenderableSeries.Add(waveform);
            }
        }
        /// <summary>
        /// Draws one line series per entry of DataPointYValueList, each bound to that entry alone
        /// through ObjectToDataSeriesConverterHorizontal; all entries share this waveform's
        /// position and therefore one color and dash pattern.
        /// </summary>
        private static void AddHorizontalWaveform(IHorizontalWaveformViewModel horizontal, int counter)
        {
            UidRendererServiceLocator.Instance.Logger.Log(new UidRendererLogEntry("GraphLog Adding Horizontal WF", System.Diagnostics.TraceEventType.Information));

            // Multiple data point or X,Y point graph

            var viewModel = horizontal as HorizontalWaveFormViewModel;

            if (viewModel == null)
                return;

            // Snapshot taken now; entries added later get no series until the property is set
            // again, and an empty list adds nothing, key points included.
            foreach (var point in viewModel.DataPointYValueList.ToList())
            {
                // add data series
                var waveform = new FastLineRenderableSeries
                {
                    DataContext = viewModel,
                    YAxisId = viewModel.VerticalAxis.Id,
                    XAxisId = viewModel.HorizontalAxis.Id
                };

                // Point Y Value List
                var dloYBindObjet = new Binding()
                {
                    Source = point,
                    Converter = new ObjectToDataSeriesConverterHorizontal(),
                    NotifyOnSourceUpdated = true
                };
                // No path is set, so the converter receives the entry object itself rather than a
                // property of the view model.
                waveform.SetBinding(BaseRenderableSeries.DataSeriesProperty, dloYBindObjet);

                //Line Color
                var lineStrokeBindObject = GetColor(viewModel, counter);
                dloYBindObjet.NotifyOnSourceUpdated = true;
                // The first entry's GetColor call stores the chosen color in LineColor, so for
                // every later entry it counts as explicit and is returned unchanged, giving all
                // lines one color.
                waveform.SetBinding(BaseRenderableSeries.StrokeProperty, lineStrokeBindObject);

                //Line Type
                var lineTypeBindObject = GetLineStroke(viewModel, counter);
                dloYBindObjet.NotifyOnSourceUpdated = true;
                // The dash pattern behaves the same way: the pattern assigned on the first entry
                // is kept by later ones and removed from the pool.
                waveform.SetBinding(BaseRenderableSeries.StrokeDashArrayProperty, lineTypeBindObject);

                //Emphasis
                var emphasisBindObject = new Binding
                {
                    Source = viewModel,
                    Path = new PropertyPath("Emphasis"),
                    Converter = new EmphasisToThicknessConverter(),

                };
                dloYBindObjet.NotifyOnSourceUpdated = true;
                waveform.SetBinding(BaseRenderableSeries.StrokeThicknessProperty, emphasisBindObject);

                // DataSeries is checked because the binding may not have produced a series yet;
                // when it has, an empty LegendLabel names it "Waveform".
                if (waveform.DataSeries != null)
                {
                    if (viewModel.LegendLabel.Equals(""))
                        waveform.DataSeries.SeriesName = "Waveform";
                    else
                        waveform.DataSeries.SeriesName = viewModel.LegendLabel;
                }

                // Add Renderable Series
                graphView.RenderableSeries.Add(waveform);

                // Inside the loop, so one key-point series is added per data entry, each bound to
                // the same key-point lists.
                if (viewModel.KeyPointXValueList != null)
                {
                    var markerStroke = GetColor(viewModel.LineColor, counter);
                    var keyPointWaveform = new XyScatterRenderableSeries
                    {
                        XAxisId = viewModel.HorizontalAxis.Id,
                        YAxisId = viewModel.VerticalAxis.Id,
                        PointMarker = new EllipsePointMarker
                        {
                            Height = 5,
                            Width = 5,
                            Fill = markerStroke,
                            Stroke = markerStroke,
                            StrokeThickness = 3
                        },
                    };

                    var dPYMultiBinding = new MultiBinding();
                    dPYMultiBinding.Bindings.Add(new Binding("KeyPointXValueList")
                    {
                        Source = viewModel,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                    });
                    dPYMultiBinding.Bindings.Add(new Binding("KeyPointYValueList")
                    {
                        Source = viewModel,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                    });
                    dPYMultiBinding.Bindings.Add(new Binding("NumberOfPoints")
                    {
                        Source = viewModel,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                    });

                    dPYMultiBinding.Converter = new ObjectToDataSeriesConverter();
                    dPYMultiBinding.NotifyOnSourceUpdated = true;
                    keyPointWaveform.SetBinding(BaseRenderableSeries.DataSeriesProperty, dPYMultiBinding);

                    graphView.RenderableSeries.Add(keyPointWaveform);
                }
            }
        }
        /// <summary>
        /// Mirror of AddHorizontalWaveform over DataPointXValueList with
        /// ObjectToDataSeriesConverterVertical; each entry becomes its own line series sharing
        /// color, pattern and thickness.
        /// </summary>
        private static void AddVerticalWaveform(IVerticalWaveformViewModel vertical, int counter)
        {
            UidRendererServiceLocator.Instance.Logger.Log(new UidRendererLogEntry("GraphLog Adding Vertical WF", System.Diagnostics.TraceEventType.Information));

            // Multiple data point or X,Y point graph
            var viewModel = vertical as VerticalWaveFormViewModel;
            if (viewModel == null)
                return;

            foreach (var point in viewModel.DataPointXValueList.ToList())
            {
                // add data series
                var waveform = new FastLineRenderableSeries
                {
                    DataContext = viewModel,
                    YAxisId = viewModel.VerticalAxis.Id,
                    XAxisId = viewModel.HorizontalAxis.Id
                };

                var dloXBindObjet = new Binding()
                {
                    Source = point,
                    Converter = new ObjectToDataSeriesConverterVertical(),
                    NotifyOnSourceUpdated = true
                };
                waveform.SetBinding(BaseRenderableSeries.DataSeriesProperty, dloXBindObjet);

                //Line Color
                var lineStrokeBindObject = GetColor(viewModel, counter);
                dloXBindObjet.NotifyOnSourceUpdated = true;
                waveform.SetBinding(BaseRenderableSeries.StrokeProperty, lineStrokeBindObject);

                //Line Type
                var lineTypeBindObject = GetLineStroke(viewModel, counter);
                waveform.SetBinding(BaseRenderableSeries.StrokeDashArrayProperty, lineTypeBindObject);

                //Emphasis
                var emphasisBindObject = new Binding
                {
                    Source = viewModel,
                    Path = new PropertyPath("Emphasis"),
                    Converter = new EmphasisToThicknessConverter(),

                };
                dloXBindObjet.NotifyOnSourceUpdated = true;
                waveform.SetBinding(BaseRenderableSeries.StrokeThicknessProperty, emphasisBindObject);

                if (waveform.DataSeries != null)
                {
                    if (viewModel.LegendLabel.Equals(""))
                        waveform.DataSeries.SeriesName = "Waveform";
                    else
                        waveform.DataSeries.SeriesName = viewModel.LegendLabel;
                }

                // Add Renderable Series
                graphView.RenderableSeries.Add(waveform);

                // As in the horizontal case, one key-point series per entry, all plotting the same
                // KeyPointXValueList and KeyPointYValueList.
                if (viewModel.KeyPointXValueList != null)
                {
                    var markerStroke = GetColor(viewModel.LineColor, counter);
                    var keyPointWaveform = new XyScatterRenderableSeries
                    {
                        XAxisId = viewModel.HorizontalAxis.Id,
                        YAxisId = viewModel.VerticalAxis.Id,
                        PointMarker = new EllipsePointMarker
                        {
                            Height = 5,
                            Width = 5,
                            Fill = markerStroke,
                            Stroke = markerStroke,
                            StrokeThickness = 3
                        },
                    };

                    var dloYBindObjet = new MultiBinding();
                    dloYBindObjet.Bindings.Add(new Binding("KeyPointXValueList")
                    {
                        Source = viewModel,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                    });
                    dloYBindObjet.Bindings.Add(new Binding("KeyPointYValueList")
                    {
                        Source = viewModel,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                    });
                    dloYBindObjet.Bindings.Add(new Binding("NumberOfPoints")
                    {
                        Source = viewModel,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                    });

                    dloYBindObjet.Converter = new ObjectToDataSeriesConverter();
                    dloYBindObjet.NotifyOnSourceUpdated = true;
                    keyPointWaveform.SetBinding(BaseRenderableSeries.DataSeriesProperty, dloYBindObjet);

                    // Add Renderable Series
                    graphView.RenderableSeries.Add(keyPointWaveform);
                }
            }
        }
        
        /// <summary>
        /// Resolves the color, stores it in LineColor as a side effect and returns a binding
        /// through UintToBrushConverter; a second call for the same view model returns the same
        /// color because the stored value now counts as explicit.
        /// </summary>
        private static Binding GetColor(IWaveformViewModel waveFormViewModel, int counter)
        {
            waveFormViewModel.LineColor = GetColorValue(waveFormViewModel.LineColor, counter);
            return new Binding
            {
                Source = waveFormViewModel,
                Path = new PropertyPath("LineColor"),
                Converter = new UintToBrushConverter()
            };
        }

        /// <summary>
        /// Same resolution without touching the view model, converted once to a Color; the result
        /// is a snapshot, not a binding.
        /// </summary>
        private static System.Windows.Media.Color GetColor(uint color, int counter)
        {
            var tempColor = GetColorValue(color, counter);
            return (System.Windows.Media.Color)new UintToBrushConverter().Convert(tempColor, typeof(System.Windows.Media.Color), null!,
                System.Globalization.CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// An explicit color is returned unchanged and removed from the palette so later defaults
        /// come from what is left; the all-ones sentinel means unset and picks the entry at the
        /// waveform's position. Removal shifts indexes: if position 0 claims the palette's third
        /// entry, position 2 then gets what was the fourth. Positions past the palette's end get 0.
        /// </summary>
        private static uint GetColorValue(uint color, int counter)
        {
            const uint defColor = 0xffffffff;

            if (color != defColor)
            {
                ColorList.Remove(color);
                return color;
            }
            
            if (counter < ColorList.Count && ColorList.Count > 0)
                return ColorList.ElementAt(counter);
            return 0;
        }

        /// <summary>
        /// Treats the last pooled pattern as unset: any other LineType is kept and removed from the
        /// pool, while an unset one takes the pool entry at its position, or stays as is past the
        /// end. If position 0 has the dash pattern set, position 1 then gets the dot pattern
        /// because the removal shifted it to index 1; LINE_INVALID_PATTERN is not pooled, so
        /// removing it changes nothing.
        /// </summary>
        private static Binding GetLineStroke(IWaveformViewModel waveFormViewModel, int counter)
        {
            const LineTypeEnum defLineType = LineTypeEnum.LINE_DASHDOTDOTDOT_PATTERN;

            if (waveFormViewModel.LineType != defLineType)
                LineTypeList.Remove(waveFormViewModel.LineType);

            else if (counter < LineTypeList.Count && LineTypeList.Count > 0)
                waveFormViewModel.LineType = LineTypeList.ElementAt(counter);

            // The dash array goes through LineTypeToLineStrokeConverter, so later LineType changes
            // restyle the line.
            return new Binding
            {
                Source = waveFormViewModel,
                Path = new PropertyPath("LineType"),
                Converter = new LineTypeToLineStrokeConverter()
            };
        }
    }
}
