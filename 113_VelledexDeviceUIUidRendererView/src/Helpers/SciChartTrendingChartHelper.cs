/*
 * Builds the Y axes, plotted series and annotations of a SciChart trending chart whenever the
 * attached SourceList property is assigned on a SciChartSurface whose DataContext is a
 * TrendingChartViewModel. The change callback clears the chart, sorts a copy of the sources, and
 * then runs three passes in a fixed order: axes, then data series, then limit series. The passes
 * read the surface and view model from two static fields that the callback sets, so they depend on
 * it running first, and those fields hold whichever chart was handled last. Series and annotations
 * are tied to axes by ids built in GetSeriesName, and their data are bound to entries of the view
 * model's SeriesCollection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Numerics.TickProviders;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Annotations;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.Axes.LabelProviders;
using SciChart.Charting.Visuals.PointMarkers;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Data.Model;

using Velledex.CCS.Common.Data;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Chart;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.View.Converters;
using Velledex.DeviceUI.UidRenderer.View.ItemView.Charts;

namespace Velledex.DeviceUI.UidRenderer.View.Helpers
{
   /// <summary>
   /// Stateless apart from the two static fields below; every member is static and works on the
   /// chart stored by the most recent source-list change.
   /// </summary>
   public class SciChartTrendingChartHelper
   {
      #region Fields

      /// <summary>
      /// Set in OnSourceListChanged from the surface's DataContext and read by all three passes to
      /// build visibility, data series and annotation bindings.
      /// </summary>
      private static TrendingChartViewModel viewModel;
      /// <summary>
      /// The surface being rebuilt. It is shared static state, so each rebuild works on the surface
      /// that raised the latest change.
      /// </summary>
      private static SciChartSurface chart;

      #endregion

      #region Dependency Properties

      /// <summary>
      /// The change callback runs only when a different collection is assigned. Adding or removing
      /// items in the same collection does not rebuild the chart, because no CollectionChanged
      /// handler is attached here.
      /// </summary>
      public static DependencyProperty SourceListProperty = DependencyProperty.RegisterAttached("SourceList", typeof(ObservableCollection<ISourceViewModel>), typeof(SciChartTrendingChartHelper), new PropertyMetadata(OnSourceListChanged));

      public static void SetSourceList(DependencyObject d, ObservableCollection<ISourceViewModel> m)
      {
         d.SetValue(SourceListProperty, m);
      }

      #endregion

      #region Private Methods

      /// <summary>
      /// Rebuilds the whole chart from the new source list. Any exception from the three passes is
      /// caught below and logged as an error, not rethrown, so a failed rebuild leaves the chart
      /// partly built.
      /// </summary>
      private static void OnSourceListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
      {
         try
         {
            // A null value, such as when the property is cleared, falls through and leaves the
            // chart as it was.
            var sourceList = (ObservableCollection<ISourceViewModel>)e.NewValue;
            if (sourceList != null)
            {
               if (sourceList.Count > 0)
               {
                  // Sorts by MemberDescription, falling back to Label and then to an empty string.
                  // The sorted copy is what the passes see, so the first axis created, which limit
                  // series later share, belongs to the first eligible source in this order.
                  sourceList = new ObservableCollection<ISourceViewModel>(sourceList.OrderBy(s => s.MemberDescription ?? s.Label ?? string.Empty));
               }
               // If the property is attached to something other than a SciChartSurface, or the
               // DataContext is not a TrendingChartViewModel, nothing is built.
               chart = d as SciChartSurface;
               if (chart != null && chart.DataContext is TrendingChartViewModel)
               {
                  viewModel = (TrendingChartViewModel)chart.DataContext;
                  // Existing axes, series and annotations are removed first, so every source-list
                  // change starts from an empty chart.
                  chart.YAxes.Clear();
                  chart.RenderableSeries.Clear();
                  chart.Annotations.Clear();

                  chart.Visibility = sourceList.Any() ? Visibility.Visible : Visibility.Hidden;
                  // This second assignment decides the final visibility: the chart is shown only
                  // when at least one source has a non-empty Parameters collection. Otherwise it
                  // stays hidden with its axes, series and annotations already cleared.
                  chart.Visibility = sourceList.Any(s => s.Parameters != null && s.Parameters.Count() > 0) ? Visibility.Visible : Visibility.Hidden;
                  if (chart.Visibility == Visibility.Visible)
                  {
                     UidRendererServiceLocator.Instance.Logger.Log(new ChartLogEntry(String.Format("SciChartTrendingChartHelper: OnSourceListChanged Count: {0}", sourceList.Count), TraceEventType.Information));
                     // Axes must exist before the other passes, because series and annotations
                     // refer to them by id and limit series take the id of the first axis.
                     ProcessChartYAxis(sourceList);
                     ProcessChartDataSeries(sourceList);
                     ProcessChartLimitSeries(sourceList);
                  }
               }
            }
         }
         catch (Exception e1)
         {
            UidRendererServiceLocator.Instance.Logger.Log(new ChartLogEntry(String.Format("SciChartTrendingChartHelper: OnSourceListChanged error {0}", e1), TraceEventType.Error));
         }
      }

      /// <summary>
      /// Creates one Y axis per eligible source, then keeps one axis for each distinct axis key and
      /// alternates their sides. ToList iterates over a snapshot of the sequence.
      /// </summary>
      static void ProcessChartYAxis(IEnumerable<ISourceViewModel> sourceList)
      {
         foreach (var source in sourceList.ToList())
         {
            try
            {
               // Skipped sources get no axis. Their series built later will refer to an axis id
               // that was never added.
               if (!source.Visibility || source.Parameters == null || !source.Parameters.Any() || source.IsInitAborted || source.IsRefreshAborted)
               {
                  continue;
               }

               NumericAxis view = new YAxisView();

               // A logarithmic source replaces the default view entirely, so only linear axes get
               // the custom tick provider built from the view model's TrendingTickMarks.
               if (source.CurrentScaling == ScalingEnum.Logarithmic)
               {
                  view = new YAxisLogarithmicView();
               }
               else
               {
                  view.TickProvider = new CustomTickProvider(viewModel.TrendingTickMarks);
               }

               bool isData = source.IsData();
               // The id has the form "Name:key" from GetSeriesName. Data series, sweep series and
               // sweep annotations for this source use the same id to attach to this axis.
               view.Id = GetSeriesName(source);

               if (!isData)
               {
                  // Axes of non-data (limit) sources are still added, but collapsed, so they take
                  // no space.
                  view.Visibility = Visibility.Collapsed;
               }

               // This loop runs once for each non-null parameter, and each pass sets the same axis
               // properties again. The range setup depends only on the source, while the title
               // step also depends on the parameter, so the last qualifying parameter's pass wins.
               foreach (var param in source.Parameters.Where(p => p != null))
               {
                  try
                  {
                     // Range has three cases: an AxisViewModel drives the range through a
                     // multibinding, a DefaultChartAxisViewModel gets automatic ranging, and
                     // anything else, including a null VerticalAxis, gets a fixed 0 to 100 range.
                     if (source.VerticalAxis is AxisViewModel)
                     {
                        MultiBinding rangeMultiBinding = new MultiBinding();

                        rangeMultiBinding.Bindings.Add(new Binding("Data")
                        { Source = source.VerticalAxis.MinimumValue });
                        rangeMultiBinding.Bindings.Add(new Binding("Data")
                        { Source = source.VerticalAxis.MaximumValue });
                        rangeMultiBinding.Bindings.Add(new Binding("ViewMin") { Source = source.VerticalAxis });
                        rangeMultiBinding.Bindings.Add(new Binding("ViewMax") { Source = source.VerticalAxis });

                        // The converter combines the configured minimum and maximum data with the
                        // view-level ViewMin and ViewMax to produce the axis VisibleRange.
                        rangeMultiBinding.Converter = new MinMaxAttributeToVisibleRangeConverter();
                        // TwoWay with PropertyChanged lets range changes on the axis, such as
                        // zooming, flow back through the converter to the bound sources straight
                        // away.
                        rangeMultiBinding.Mode = BindingMode.TwoWay;
                        rangeMultiBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                        view.SetBinding(AxisCore.VisibleRangeProperty, rangeMultiBinding);
                     }
                     else if (source.VerticalAxis is DefaultChartAxisViewModel)
                     {
                        view.AutoRange = AutoRange.Always;
                     }
                     else
                     {
                        view.VisibleRange = new DoubleRange(0, 100);
                     }

                     // A title is set only for data sources and for parameters that have a Label.
                     // An arithmetic parameter also needs non-null Units.
                     if (isData && param.Label != null && (!(param is IArithmeticParameterViewModel) || (param as IArithmeticParameterViewModel).Units != null))
                     {
                        MultiBinding unitMultibinding = new MultiBinding();
                        ChartLabelsHelper.ChartVerticalAxis verticalAxis = ChartLabelsHelper.GetTrendingChartVerticalAxis(source);

                        if (source.VerticalAxis != null)
                        {
                           unitMultibinding.Bindings.Add(new Binding("Data") { Source = source.VerticalAxis.Label });
                           unitMultibinding.Bindings.Add(new Binding("Data") { Source = source.VerticalAxis.Units });
                           // The tooltip comes from the helper's Help text, while the title is
                           // bound live to the vertical axis Label and Units through the
                           // converter.
                           view.ToolTip = verticalAxis.Help;

                           unitMultibinding.Converter = new LabelUnitToAxisTitleConverter();
                           unitMultibinding.NotifyOnSourceUpdated = true;
                           view.SetBinding(AxisCore.AxisTitleProperty, unitMultibinding);
                        }
                        else
                        {
                           // Without a vertical axis, both title and tooltip are empty strings.
                           // Because the tooltip is then non-null, the fallback below keeps it
                           // empty.
                           view.AxisTitle = string.Empty;
                           view.ToolTip = string.Empty;
                        }

                        var _axisTitleStyle = new Style(typeof(AxisTitle));
                        _axisTitleStyle.Setters.Add(new Setter(AxisTitle.FontSizeProperty, (double)10));
                        _axisTitleStyle.Setters.Add(new Setter(AxisTitle.FontStretchProperty,
                           FontStretches.Normal));
                        _axisTitleStyle.Setters.Add(new Setter(AxisTitle.FontStyleProperty,
                           FontStyles.Normal));
                        view.TitleStyle = _axisTitleStyle;

                        // The axis title is used as the tooltip only when no tooltip was set
                        // above.
                        view.ToolTip = view.ToolTip ?? view.AxisTitle;
                     }
                  }
                  catch (Exception ex)
                  {
                     UidRendererServiceLocator.Instance.Logger.Log(new ChartLogEntry(String.Format("Error in processing chart axis {0}", ex), TraceEventType.Error));
                  }
               }

               chart.YAxes.Add(view);
            }
            catch (Exception e)
            {
               UidRendererServiceLocator.Instance.Logger.Log(new ChartLogEntry(String.Format("Error in processing chart axis {0}", e), TraceEventType.Error));
            }
         }

         // Second pass: a layout over every added axis, visible or collapsed, that keeps one axis
         // per axis key and alternates left and right sides.
         if (chart.YAxes.Count > 0)
         {
            bool drawMajorGridLines = true;
            var chartAxisesList = new List<NumericAxis>();

            // Iterates over a snapshot so that changing each axis's visibility and alignment does
            // not disturb the collection being enumerated.
            foreach (NumericAxis item in (chart.YAxes).ToList())
            {
               try
               {
                  // Until an axis is kept, only a visible one is accepted. Collapsed non-data axes
                  // are passed over and keep their default alignment.
                  if (chartAxisesList.Count == 0)
                  {
                     if (item.Visibility == Visibility.Visible)
                     {
                        chartAxisesList.Add(item);
                        if (item.ToolTip == null)
                        {
                           item.ToolTip = string.Empty;
                        }
                        // Kept axes alternate. The first gets major grid lines on the left, the
                        // second gets no grid lines on the right, the third goes back to the left
                        // with grid lines, and so on.
                        item.DrawMajorGridLines = drawMajorGridLines;
                        item.AxisAlignment = drawMajorGridLines ? AxisAlignment.Left : AxisAlignment.Right;
                        drawMajorGridLines = !drawMajorGridLines;
                     }
                  }
                  else if (false == chartAxisesList.Any(axis => axis.Id.Split(new char[] { ':' })[1] == item.Id.Split(new char[] { ':' })[1]))
                  {
                     chartAxisesList.Add(item);
                     item.DrawMajorGridLines = drawMajorGridLines;
                     item.AxisAlignment = drawMajorGridLines ? AxisAlignment.Left : AxisAlignment.Right;
                     drawMajorGridLines = !drawMajorGridLines;
                  }
                  else
                  {
                     // The duplicate stays in YAxes, collapsed, so series whose YAxisId names it
                     // still resolve to an axis with the same key.
                     item.Visibility = Visibility.Collapsed;
                  }
                  UidRendererServiceLocator.Instance.Logger.Log(new ChartLogEntry(String.Format("SciChartTrendingChartHelper: ProcessChartYAxis: {0} Align:{1}", item.AxisTitle, item.AxisAlignment), TraceEventType.Information));
               }
               catch (Exception e)
               {
                  UidRendererServiceLocator.Instance.Logger.Log(new ChartLogEntry(String.Format("Error in processing chart axis {0}", e), TraceEventType.Error));
               }
            }
         }
      }

      /// <summary>
      /// Adds a rendered series for each non-null parameter of each eligible data source, plus a
      /// sweep copy and two cursor annotations when the chart type is Sweep. The dash patterns are
      /// chosen from the table below.
      /// </summary>
      private static void ProcessChartDataSeries(IEnumerable<ISourceViewModel> sourceList)
      {
         // The line type that counts as unspecified. Sources using it get a dash pattern from the
         // table below, chosen by position.
         LineTypeEnum defaultLineType = LineTypeEnum.weakDashDotDot;

         // Keys are colourPicker + sourceCounter. For example, the third parameter (colourPicker
         // 2) of the second counted source (sourceCounter 1) gets key 3, strongDash. Any sum above
         // 9 finds no entry and no dash array is bound.
         Dictionary<int, LineTypeEnum> lineTypeForSeries = new Dictionary<int, LineTypeEnum>()
         {
            { 0,LineTypeEnum.dashDot  },
            { 1,LineTypeEnum.dashDotDot  },
            { 2,LineTypeEnum.dot  },
            { 3,LineTypeEnum.strongDash  },
            { 4,LineTypeEnum.strongDashDot  },
            { 5,LineTypeEnum.strongDashDotDot  },
            { 6,LineTypeEnum.strongDot  },
            { 7,LineTypeEnum.weakDash  },
            { 8,LineTypeEnum.weakDashDot  },
            { 9, LineTypeEnum.weakDashDotDot}
         };

         // Counts only sources that reach the end of the body. Skipped sources do not advance it,
         // because continue bypasses the increment.
         int sourceCounter = 0;

         foreach (var source in sourceList)
         {
            try
            {
               if (!source.Visibility || source.IsInitAborted || source.IsRefreshAborted)
               {
                  continue;
               }

               // Resets for each source. It increments after every parameter, even one whose
               // processing threw.
               int colourPicker = 0;

               if (!source.IsData())
               {
                  continue;
               }

               foreach (var param in source.Parameters.Where(p => p != null))
               {
                  try
                  {
                     ISeriesViewModel primary = null;
                     Binding dataSeriesSet = new Binding();
                     Binding primaryIsVisible = new Binding();
                     Binding lineTypeStroke = new Binding();
                     Binding stroke = new Binding();
                     Binding strokeThickness = new Binding();
                     Binding colourPickerStroke = new Binding();
                     bool IsLineTypeFound = false;
                     Color lineColor = new Color();
                     EllipsePointMarker pointMarker = new EllipsePointMarker();
                     // The cast requires every parameter to be a ParameterViewModel. If one is
                     // not, the cast throws, and the catch below logs it and moves on to the next
                     // parameter.
                     var chartLegend = ChartLabelsHelper.GetTrendingChartLegend(source, (ParameterViewModel)param);

                     if (null != viewModel)
                     {
                        primaryIsVisible.Source = viewModel;
                        primaryIsVisible.Path = new PropertyPath("IsSeriesVisible");

                        if (viewModel.SeriesCollection != null && viewModel.SeriesCollection.Any())
                        {
                           // Finds the view-model series whose SourceName matches the name the
                           // view model builds for this source and parameter. If none matches, the
                           // DataSeries binding is left without a source or path.
                           primary = viewModel.SeriesCollection.FirstOrDefault(s => s.SourceName.Equals(viewModel.GetSeriesName(source, param)));
                           if (primary != null)
                           {
                              dataSeriesSet.Source = primary;
                              dataSeriesSet.Path = new PropertyPath("DataSeries");
                           }

                           UidRendererServiceLocator.Instance.Logger.Log(new ChartLogEntry("SciChartTrendingChartHelper: ProcessChartDataSeries: " + (source.Label ?? param.Label), TraceEventType.Information));
                        }
                     }

                     // None selects a scatter (marker-only) series, and any other value selects a
                     // line series.
                     LineTypeEnum lineType = source.LineType;

                     if (lineType != LineTypeEnum.None)
                     {
                        var primarySeries = new TrendingChartSeriesView();
                        primarySeries.YAxisId = GetSeriesName(source);
                        primarySeries.XAxisId = "XPrimary";

                        primarySeries.SetBinding(BaseRenderableSeries.DataSeriesProperty, dataSeriesSet);
                        primarySeries.SetBinding(BaseRenderableSeries.IsVisibleProperty, primaryIsVisible);
                        // The legend label is written onto the bound DataSeries object, so it is
                        // shared by every renderable series bound to that same data series,
                        // including the sweep copy.
                        primarySeries.DataSeries.SeriesName = chartLegend.Label;
                        primarySeries.DrawNaNAs = LineDrawMode.ClosedLines;

                        // An explicit line type is bound live through the converter. The default
                        // type instead takes a fixed pattern from the table by position.
                        if (lineType != defaultLineType)
                        {
                           lineTypeStroke = new Binding
                           {
                              Source = source,
                              Path = new PropertyPath("LineType"),
                              Converter = new LineTypeToLineStrokeConverter()
                           };
                           primarySeries.SetBinding(BaseRenderableSeries.StrokeDashArrayProperty, lineTypeStroke);
                        }
                        else
                        {
                           var colourPickerLineType = defaultLineType;
                           IsLineTypeFound = lineTypeForSeries.TryGetValue((colourPicker + sourceCounter), out colourPickerLineType);

                           if (IsLineTypeFound)
                           {
                              colourPickerStroke = new Binding
                              {
                                 Source = colourPickerLineType,
                                 Converter = new LineTypeToLineStrokeConverter()
                              };
                              primarySeries.SetBinding(BaseRenderableSeries.StrokeDashArrayProperty, colourPickerStroke);
                           }
                        }

                        // Stroke colour is converted from the parameter's Color value. The same
                        // binding object is reused later for the sweep series.
                        stroke = new Binding
                        {
                           Source = ((IDisplayParameterViewModel)param).Color,
                           UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                        };
                        stroke.Converter = new UintToBrushConverter();
                        primarySeries.SetBinding(BaseRenderableSeries.StrokeProperty, stroke);

                        // Line thickness follows the source's Emphasis through the converter and
                        // is reused for the sweep series too.
                        strokeThickness = new Binding
                        {
                           Source = source,
                           Path = new PropertyPath("Emphasis"),
                           Converter = new EmphasisToThicknessConverter()
                        };
                        primarySeries.SetBinding(BaseRenderableSeries.StrokeThicknessProperty, strokeThickness);

                        chart.RenderableSeries.Add(primarySeries);
                     }
                     else
                     {
                        XyScatterRenderableSeries marker = new XyScatterRenderableSeries();
                        marker.YAxisId = GetSeriesName(source);
                        marker.XAxisId = "XPrimary";
                        marker.SetBinding(BaseRenderableSeries.DataSeriesProperty, dataSeriesSet);
                        marker.SetBinding(BaseRenderableSeries.IsVisibleProperty, primaryIsVisible);
                        marker.DataSeries.SeriesName = chartLegend.Label;
                        marker.DrawNaNAs = LineDrawMode.ClosedLines;

                        // The colour is converted once here, so the marker fill and stroke reflect
                        // the parameter colour at the time the chart is built.
                        lineColor = (Color)(new UintToBrushConverter().Convert(((IDisplayParameterViewModel)param).Color, typeof(Color), null, null));

                        stroke = new Binding
                        {
                           Source = lineColor,
                           UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                        };
                        marker.SetBinding(BaseRenderableSeries.StrokeProperty, stroke);

                        // Markers are 6-unit ellipses with a thin black outline, filled with the
                        // parameter colour. The same marker instance is later reused by the sweep
                        // scatter series.
                        pointMarker.Width = pointMarker.Height = 6;
                        pointMarker.StrokeThickness = 0.35;
                        pointMarker.Stroke = Colors.Black;
                        pointMarker.Fill = lineColor;
                        marker.PointMarker = pointMarker;

                        chart.RenderableSeries.Add(marker);
                     }

                     // In Sweep mode each parameter gets a second series on the "XSweep" axis,
                     // bound to the same view-model data series, with its visibility tied to
                     // IsSweepVisible instead of IsSeriesVisible.
                     if ((chart.DataContext as TrendingChartViewModel).ChartType == ChartTypeEnum.Sweep)
                     {
                        UidRendererServiceLocator.Instance.Logger.Log(new ChartLogEntry("SciChartTrendingChartHelper: ProcessChartDataSeries add Sweep: " + (source.Label ?? string.Empty), TraceEventType.Information));

                        Binding sweepDataSeriesSet = new Binding();
                        Binding sweepIsVisible = new Binding();
                        primary = null;

                        if (null != viewModel)
                        {
                           sweepIsVisible.Source = viewModel;
                           sweepIsVisible.Path = new PropertyPath("IsSweepVisible");

                           if (viewModel.SeriesCollection != null && viewModel.SeriesCollection.Any())
                           {
                              UidRendererServiceLocator.Instance.Logger.Log(new ChartLogEntry(string.Format("{0}{1}{2}", "SciChartTrendingChartHelper ", "Binding Sweep DataSeries:", colourPicker), TraceEventType.Information));
                              primary = viewModel.SeriesCollection.FirstOrDefault(s => s.SourceName.Equals(viewModel.GetSeriesName(source, param)));

                              if (primary != null)
                              {
                                 sweepDataSeriesSet.Source = primary;
                                 sweepDataSeriesSet.Path = new PropertyPath("DataSeries");
                              }
                           }
                        }

                        if (lineType != LineTypeEnum.None)
                        {
                           var sweepSeries = new TrendingChartSeriesView();
                           sweepSeries.YAxisId = GetSeriesName(source);
                           sweepSeries.XAxisId = "XSweep";
                           sweepSeries.SetBinding(BaseRenderableSeries.IsVisibleProperty, sweepIsVisible);
                           sweepSeries.SetBinding(BaseRenderableSeries.DataSeriesProperty, sweepDataSeriesSet);
                           sweepSeries.DataSeries.SeriesName = chartLegend.Label;
                           sweepSeries.DrawNaNAs = LineDrawMode.ClosedLines;

                           if (lineType != defaultLineType)
                           {
                              // Reuses the dash, stroke and thickness bindings built for the
                              // primary series, so both traces look the same. If no dash binding
                              // was made, none is applied here either.
                              sweepSeries.SetBinding(BaseRenderableSeries.StrokeDashArrayProperty, lineTypeStroke);
                           }
                           else if (IsLineTypeFound)
                           {
                              sweepSeries.SetBinding(BaseRenderableSeries.StrokeDashArrayProperty, colourPickerStroke);
                           }

                           sweepSeries.SetBinding(BaseRenderableSeries.StrokeProperty, stroke);
                           sweepSeries.SetBinding(BaseRenderableSeries.StrokeThicknessProperty, strokeThickness);
                           var sweepLegend = ChartLabelsHelper.GetTrendingChartLegend(source, (ParameterViewModel)param);
                           sweepSeries.DataSeries.SeriesName = sweepLegend.Label;
                           chart.RenderableSeries.Add(sweepSeries);
                           // The sweep copy is kept out of the legend, so each parameter appears
                           // there only once.
                           LegendModifier.SetIncludeSeries(sweepSeries, false);
                        }
                        else
                        {
                           XyScatterRenderableSeries sweepMarker = new XyScatterRenderableSeries();
                           sweepMarker.YAxisId = GetSeriesName(source);
                           sweepMarker.XAxisId = "XSweep";
                           sweepMarker.SetBinding(BaseRenderableSeries.DataSeriesProperty, sweepDataSeriesSet);
                           sweepMarker.SetBinding(BaseRenderableSeries.IsVisibleProperty, sweepIsVisible);
                           sweepMarker.DataSeries.SeriesName = chartLegend.Label;
                           sweepMarker.DrawNaNAs = LineDrawMode.ClosedLines;
                           sweepMarker.SetBinding(BaseRenderableSeries.StrokeProperty, stroke);
                           sweepMarker.PointMarker = pointMarker;
                           chart.RenderableSeries.Add(sweepMarker);
                           LegendModifier.SetIncludeSeries(sweepMarker, false);
                        }

                        UidRendererServiceLocator.Instance.Logger.Log(new ChartLogEntry(string.Format("{0}{1}{2}", "SciChartTrendingChartHelper ", "Set Sweep SeriesName and Help:", colourPicker), TraceEventType.Information));

                        // Two vertical cursor lines on the source's axis: one follows LatestXTime
                        // on the primary X axis and the other follows LatestXTimeSweep on the
                        // sweep X axis.
                        VerticalLineAnnotation verticalLinePrimaryTrace = new VerticalLineAnnotation();
                        verticalLinePrimaryTrace.Name = "primaryTrace";
                        verticalLinePrimaryTrace.YAxisId = GetSeriesName(source);
                        verticalLinePrimaryTrace.XAxisId = "XPrimary";
                        verticalLinePrimaryTrace.VerticalAlignment = VerticalAlignment.Stretch;
                        verticalLinePrimaryTrace.StrokeThickness = 2;

                        VerticalLineAnnotation verticalLinePrimaryTraceSweep = new VerticalLineAnnotation();
                        verticalLinePrimaryTraceSweep.Name = "primaryTraceSweep";
                        verticalLinePrimaryTraceSweep.YAxisId = GetSeriesName(source);
                        verticalLinePrimaryTraceSweep.XAxisId = "XSweep";
                        verticalLinePrimaryTraceSweep.VerticalAlignment = VerticalAlignment.Stretch;
                        verticalLinePrimaryTraceSweep.StrokeThickness = 2;

                        Binding annotationBindingPrimary = new Binding();
                        annotationBindingPrimary.Source = viewModel;
                        annotationBindingPrimary.Path = new PropertyPath("LatestXTime");
                        verticalLinePrimaryTrace.SetBinding(VerticalLineAnnotation.X1Property, annotationBindingPrimary);

                        Binding annotationBinding = new Binding();
                        annotationBinding.Source = viewModel;
                        annotationBinding.Path = new PropertyPath("LatestXTimeSweep");
                        verticalLinePrimaryTraceSweep.SetBinding(VerticalLineAnnotation.X1Property, annotationBinding);

                        // Each cursor's brush comes from the source LineColor combined with a
                        // visibility flag through BooleanToBrushConverter.
                        MultiBinding annotationStrokeBinding = new MultiBinding();
                        annotationStrokeBinding.Bindings.Add(new Binding("LineColor") { Source = source });
                        annotationStrokeBinding.Bindings.Add(new Binding("IsAnnotationVisible") { Source = viewModel });
                        annotationStrokeBinding.Converter = new BooleanToBrushConverter();
                        verticalLinePrimaryTrace.SetBinding(VerticalLineAnnotation.StrokeProperty, annotationStrokeBinding);

                        MultiBinding annotationStrokeBindingForSweep = new MultiBinding();
                        annotationStrokeBindingForSweep.Bindings.Add(new Binding("LineColor") { Source = source });
                        annotationStrokeBindingForSweep.Bindings.Add(new Binding("IsSweepAnnotationVisible") { Source = viewModel });
                        annotationStrokeBindingForSweep.Converter = new BooleanToBrushConverter();
                        verticalLinePrimaryTraceSweep.SetBinding(VerticalLineAnnotation.StrokeProperty, annotationStrokeBindingForSweep);

                        // Clearing before adding means only the cursor pair from the last
                        // parameter processed in Sweep mode remains. Limit annotations are added
                        // after this pass, so they are not affected.
                        chart.Annotations.Clear();
                        chart.Annotations.Add(verticalLinePrimaryTrace);
                        chart.Annotations.Add(verticalLinePrimaryTraceSweep);
                     }
                  }
                  catch (Exception e)
                  {
                     UidRendererServiceLocator.Instance.Logger.Log(new ChartLogEntry(String.Format("Error in processing chart dataseries {0}", e), TraceEventType.Error));
                  }
                  colourPicker++;
               }

               sourceCounter++;
            }
            catch (Exception e)
            {
               UidRendererServiceLocator.Instance.Logger.Log(new ChartLogEntry(String.Format("Error in processing chart dataseries {0}", e), TraceEventType.Error));
            }
         }
      }

      /// <summary>
      /// Handles the non-data sources. Each parameter becomes a horizontal line at its value, plus
      /// a series when a matching view-model data series exists.
      /// </summary>
      private static void ProcessChartLimitSeries(IEnumerable<ISourceViewModel> sourceList)
      {
         foreach (var source in sourceList.ToList())
         {
            try
            {
               // The opposite filter to the data pass: only visible, non-aborted sources whose
               // IsData is false are handled here.
               if (!source.Visibility || source.IsInitAborted || source.IsRefreshAborted || source.IsData())
               {
                  continue;
               }

               UidRendererServiceLocator.Instance.Logger.Log(new ChartLogEntry("SciChartTrendingChartHelper: ProcessChartLimitSeries: " + (source.Label ?? string.Empty), TraceEventType.Information));

               foreach (var param in source.Parameters.Where(p => p != null))
               {
                  try
                  {
                     TrendingChartSeriesView sourceSeries = new TrendingChartSeriesView();
                     // Limit series are placed on the axis of the first source in the sorted list
                     // that received an axis, not on their own axis, so they share its scale.
                     sourceSeries.YAxisId = chart.YAxes.First().Id;
                     sourceSeries.XAxisId = "XPrimary";
                     var dataSeriesBinding = new Binding();

                     if (viewModel != null)
                     {
                        var isVisibleBinding = new Binding();
                        isVisibleBinding.Source = viewModel;
                        isVisibleBinding.Path = new PropertyPath("IsSeriesVisible");
                        sourceSeries.SetBinding(BaseRenderableSeries.IsVisibleProperty, isVisibleBinding);

                        if (viewModel.SeriesCollection != null && viewModel.SeriesCollection.Any())
                        {
                           var series = viewModel.SeriesCollection.FirstOrDefault(s => s.SourceName.Equals(viewModel.GetSeriesName(source, param)));

                           if (series != null)
                           {
                              dataSeriesBinding.Source = series;
                              dataSeriesBinding.Path = new PropertyPath("DataSeries");
                              // The DataSeries binding is set only when a matching view-model
                              // series exists. Otherwise DataSeries stays null, and the series is
                              // not added below.
                              sourceSeries.SetBinding(BaseRenderableSeries.DataSeriesProperty, dataSeriesBinding);
                           }
                        }
                     }

                     var lineColor = new Binding
                     {
                        Source = source.LineColor,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                     };
                     lineColor.Converter = new UintToBrushConverter();
                     // The same colour binding, built from the source LineColor, is applied to
                     // both the series stroke and the horizontal line stroke.
                     sourceSeries.SetBinding(BaseRenderableSeries.StrokeProperty, lineColor);

                     if (sourceSeries.DataSeries != null)
                     {
                        string seriesName = ChartLabelsHelper.GetTrendingChartLegend(source, (ParameterViewModel)param).Label;
                        sourceSeries.DataSeries.SeriesName = seriesName;

                        // Adds the series only if no existing renderable series already carries
                        // this legend label, so a repeated label adds no second series.
                        if (chart.RenderableSeries.All(r => r.DataSeries.SeriesName != seriesName))
                        {
                           chart.RenderableSeries.Add(sourceSeries);
                        }
                     }

                     UidRendererServiceLocator.Instance.Logger.Log(new ChartLogEntry("SciChartTrendingChartHelper: ProcessChartLimitSeries Add Limit Annotation: " + (param.Label ?? string.Empty), TraceEventType.Information));
                     // The limit line is drawn across the full width on the first axis. Its Y
                     // position comes from the parameter value's Data, converted to a double.
                     var hLine = new HorizontalLineAnnotation();
                     hLine.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                     hLine.YAxisId = chart.YAxes.First().Id;
                     hLine.XAxisId = "XPrimary";
                     hLine.StrokeThickness = 2;

                     var axisBinding = new Binding();
                     axisBinding.Source = param.Value;
                     axisBinding.Path = new PropertyPath("Data");
                     axisBinding.Converter = new ObjectToDoubleValueConverter();
                     hLine.SetBinding(HorizontalLineAnnotation.Y1Property, axisBinding);

                     var lineTypeBinding = new Binding();
                     lineTypeBinding.Source = source;
                     lineTypeBinding.Path = new PropertyPath("LineType");
                     lineTypeBinding.Converter = new LineTypeToLineStrokeConverter();
                     // The dash pattern comes from the source LineType through the same converter
                     // used for data series.
                     hLine.SetBinding(HorizontalLineAnnotation.StrokeDashArrayProperty, lineTypeBinding);

                     hLine.SetBinding(HorizontalLineAnnotation.StrokeProperty, lineColor);

                     chart.Annotations.Add(hLine);
                  }
                  catch (Exception e)
                  {
                     UidRendererServiceLocator.Instance.Logger.Log(new ChartLogEntry(String.Format("Error in processing chart limit series {0}", e), TraceEventType.Error));
                  }
               }
            }
            catch (Exception e)
            {
               UidRendererServiceLocator.Instance.Logger.Log(new ChartLogEntry(String.Format("Error in processing chart limit series {0}", e), TraceEventType.Error));
            }
         }
      }

      /// <summary>
      /// Generate the compound series name from the specified source
      /// </summary>
      /// <param name="source"></param>
      /// <returns></returns>
      private static string GetSeriesName(ISourceViewModel source)
      {
         // Builds "Name:key". The key is the vertical axis ItemId's Data when ItemId is set, or
         // "YPrimary" when that Data is null. Otherwise it is the axis Id, or "YPrimary" when that
         // is null. With no vertical axis the key is empty, so "Flow" gives "Flow:", while ItemId
         // Data of 3 gives "Flow:3".
         var yAxisIndex = string.Empty;

         if (source.VerticalAxis != null)
         {
            yAxisIndex = (source.VerticalAxis.ItemId != null) ? source.VerticalAxis.ItemId.Data?.ToString() ?? "YPrimary" : source.VerticalAxis.Id ?? "YPrimary";
         }

         return source.Name + ":" + yAxisIndex;
      }

      #endregion
   }
}
