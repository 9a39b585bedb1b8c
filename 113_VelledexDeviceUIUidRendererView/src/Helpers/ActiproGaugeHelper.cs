/*
 * Three WPF attached properties let markup configure an Actipro CircularGauge from view models: a
 * source list becomes one pointer per parameter, a tick-marks model becomes custom tick marks,
 * labels and the scale's minimum and maximum, and a limit list becomes ranges. SourceList and
 * TickMarks are handled on a CircularGauge, while Limits is handled on a CircularScale, and
 * everything lands in the first tick set of the first scale. The tick-marks handler also rebuilds
 * the ranges from the Limits value already on that scale, so limits and tick marks can arrive in
 * either order. The source-list and tick-marks handlers catch any exception and log it instead of
 * letting it escape.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Chart;
using Velledex.DeviceUI.UidRenderer.View.Converters;
using Velledex.DeviceUI.UidRenderer.View.ItemView.Charts;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using ActiproSoftware.Windows.Controls.Gauge;
using ActiproSoftware.Windows.Controls.Gauge.Primitives;
using Velledex.DeviceUI.UidRenderer.Interfaces;
#pragma warning disable CS0618

namespace Velledex.DeviceUI.UidRenderer.View.Helpers
{
    /// <summary>
    /// Provides additional bindable properties to configure an Actipro gauge
    /// using arbitrary objects and templates.
    /// </summary>
    public class ActiproGaugeHelper : HelperBase
    {
        /// <summary>
        /// Base border width handed to EmphasisToThicknessConverter for every pointer, so each
        /// pointer's border is derived from this value and its plot's emphasis.
        /// </summary>
        public const double GaugeBorderWidth = 0.3;

        /// <summary>
        /// One converter instance is shared by both range-building paths, turning each
        /// ILimitViewModel into the CircularRange placed on the tick set.
        /// </summary>
        private static LimitToRangeConverter limitConverter = new LimitToRangeConverter(false);

        #region Properties

        /// <summary>
        /// Set on a CircularGauge whose DataContext is a GaugeMeterChartViewModel; each new list
        /// rebuilds all pointers.
        /// </summary>
        public static DependencyProperty SourceListProperty =
            DependencyProperty.RegisterAttached("SourceList", typeof(ObservableCollection<ISourceViewModel>),
                typeof(ActiproGaugeHelper), new PropertyMetadata(OnSourceListChanged));
        public static void SetSourceList(DependencyObject d, ObservableCollection<ISourceViewModel> m)
        {
            d.SetValue(ActiproGaugeHelper.SourceListProperty, m);
        }

        /// <summary>
        /// Set on a CircularGauge; each non-null assignment replaces the custom ticks and labels
        /// and rebuilds the limit ranges.
        /// </summary>
        public static DependencyProperty TickMarksProperty =
            DependencyProperty.RegisterAttached("TickMarks", typeof(ITickMarksViewModel),
                typeof(ActiproGaugeHelper), new PropertyMetadata(OnTickMarksChanged));
        public static void SetTickMarks(DependencyObject d, TickMarksViewModel m)
        {
            d.SetValue(ActiproGaugeHelper.TickMarksProperty, m);
        }

        /// <summary>
        /// Set on a CircularScale, not on the gauge, because OnTickMarksChanged reads this value
        /// back from the first scale.
        /// </summary>
        public static DependencyProperty LimitsProperty =
            DependencyProperty.RegisterAttached("Limits", typeof(ObservableCollection<ILimitViewModel>),
                typeof(ActiproGaugeHelper), new PropertyMetadata(OnLimitsChanged));
        public static void SetLimits(DependencyObject d, ObservableCollection<ILimitViewModel> m)
        {
            d.SetValue(ActiproGaugeHelper.LimitsProperty, m);
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// Handler for the OnSourceListChanged event.
        /// </summary>
        private static void OnSourceListChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The model is taken from the gauge's DataContext, not from the list, because the
            // logarithmic scaling comes from its TickMarks.
            GaugeMeterChartViewModel model = null;

            try
            {
                ObservableCollection<ISourceViewModel> list =
                    (ObservableCollection<ISourceViewModel>)e.NewValue;

                CircularGauge gauge = sender as CircularGauge;

                if (null != gauge && gauge.DataContext is GaugeMeterChartViewModel)
                {
                    // Old pointers are cleared before the DataContext and list checks, so
                    // assigning a null list leaves the gauge with no pointers.
                    if (gauge.Scales.Any() && gauge.Scales.FirstOrDefault().TickSets.Any())
                    {
                        gauge.Scales.FirstOrDefault().TickSets.FirstOrDefault().Pointers.Clear();
                    }

                    model = (GaugeMeterChartViewModel)gauge.DataContext;

                    // The model cannot be null after the type check above, so the error branch is
                    // reached when the new list is null.
                    if (null != model && null != list)
                    {
                        // The logarithmic flag is bound on the gauge itself to the Scaling
                        // property of the model's tick marks.
                        Binding tickMarksBinding = CreateBinding(model.TickMarks, "Scaling", null);
                        gauge.SetBinding(TickSetBase.IsLogarithmicProperty, tickMarksBinding);

                        foreach (ISourceViewModel plot in list)
                        {
                            // A plot without parameters contributes no pointers.
                            if (null == plot.Parameters)
                            {
                                continue;
                            }

                            // One pointer is made per parameter, so a plot with three parameters
                            // adds three pointers.
                            for (int iParameterIndex = 0; iParameterIndex < plot.Parameters.Count; iParameterIndex++)
                            {
                                // Limit lines get no pointer
                                if (!IsNotLimitLine(plot.LineType))
                                {
                                    // The test depends only on the plot's line type, so a limit
                                    // plot skips every one of its parameters.
                                    continue;
                                }

                                // Add Pointer depend on Parameter
                                GaugePointerView paraView = new GaugePointerView();
                                // An empty string stays the tooltip when the parameter is not a
                                // ParameterViewModel or has no help text.
                                string panelName = string.Empty;
                                // Parameters are indexed by copying them into a list on each pass
                                // of the loop.
                                IParameterViewModel currentPara = plot.Parameters.ToList()[iParameterIndex];

                                // Tooltip binding
                                ParameterViewModel p4V = currentPara as ParameterViewModel;
                                if (null != p4V)
                                {
                                    // LegendHelp wins over Help; Help is used only when its status
                                    // reports success and it carries data.
                                    if (p4V.LegendHelp != null)
                                    {
                                        panelName = p4V.LegendHelp;
                                    }
                                    else if (p4V.Help.Status.IsSuccessful && null != p4V.Help.Data)
                                    {
                                        panelName = p4V.Help.Data.ToString();
                                    }
                                }

                                // The source is the text captured now, so later changes to the
                                // parameter's help do not update the tooltip.
                                Binding tooltipBinding = new Binding()
                                {
                                    Source = panelName,
                                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                                    NotifyOnSourceUpdated = true,
                                };

                                paraView.SetBinding(FrameworkElement.ToolTipProperty, tooltipBinding);

                                // Pointer Color binding
                                Binding paraBinding = new Binding();
                                if (currentPara is IDisplayParameterViewModel)
                                {
                                    // The source is the Color value read at this moment; the
                                    // converter turns that unsigned integer into the pointer's
                                    // brush.
                                    paraBinding.Source = ((IDisplayParameterViewModel)currentPara).Color;
                                }
                                paraBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                                paraBinding.Converter = new UintToBrushConverter();
                                paraView.SetBinding(GaugePointerView.BackgroundProperty, paraBinding);

                                // Pointer Needle Type binding
                                Binding needleTypeBinding = CreateBinding(plot, "LineType", new LineTypeToNeedleTypeConverter());
                                // The needle shape follows the plot's LineType through a
                                // converter, so all pointers of one plot share a needle type.
                                paraView.SetBinding(CircularPointerNeedle.NeedleTypeProperty, needleTypeBinding);

                                // Pointer DataContext binding
                                Binding lengendValueBinding = new Binding()
                                {
                                    Source = currentPara
                                };
                                // The pointer's DataContext is the parameter itself, so templates
                                // inside the pointer can bind to its members.
                                paraView.SetBinding(FrameworkElement.DataContextProperty, lengendValueBinding);

                                // Pointer need stroke in all light background
                                Binding strokeThicknessBinding = new Binding() 
                                { 
                                    Source = plot.Emphasis,
                                    Converter = new EmphasisToThicknessConverter(GaugeBorderWidth),
                                };
                                // The border width is computed from the plot's emphasis with
                                // GaugeBorderWidth as the base width.
                                paraView.SetBinding(GaugePointerView.BorderWidthProperty, strokeThicknessBinding);

                                // Get the first tickset and add
                                gauge.Scales.FirstOrDefault().TickSets.FirstOrDefault().Pointers.Add(paraView);
                            }
                        }
                    }
                    else
                    {
                        // Logged when the list is null, after the old pointers were already
                        // removed.
                        UidRendererServiceLocator.Instance.Logger.Log(new LogEntry("Invalid value type", TraceEventType.Error));
                    }
                }
            }
            catch (Exception ex)
            {
                UidRendererServiceLocator.Instance.Logger.Log(new LogEntry(string.Format("Exception: {0}", ex), TraceEventType.Error));
            }
        }

        /// <summary>
        /// Decides by the enum member's name: any LineTypeEnum value whose name contains LIMIT in
        /// any letter case counts as a limit line and gets no pointer.
        /// </summary>
        static private Boolean IsNotLimitLine(Velledex.CCS.Common.Data.LineTypeEnum lineType)
        {
            return (!lineType.ToString().ToUpper().Contains("LIMIT"));     // If Limit Lines, return false. Else return true.
        }

        /// <summary>
        /// Handler for the OnTickMarksChanged event.
        /// </summary>
        private static void OnTickMarksChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ITickMarksViewModel tickMarks = null;

            CircularGauge gauge = sender as CircularGauge;

            try
            {
                if (null != gauge)
                {
                    // A null value is ignored entirely, so the previous ticks, labels, ranges and
                    // minimum and maximum bindings stay in place.
                    tickMarks = (ITickMarksViewModel)e.NewValue;

                    if (null != tickMarks)
                    {
                        // Custom ticks from an earlier assignment are removed first, so
                        // assigning tick marks again replaces the old set.
                        CircularTickSet customTickSet = gauge.Scales?.FirstOrDefault()?.TickSets?.FirstOrDefault();
                        if (null != customTickSet)
                        {
                            // Each sequence is copied with ToList so the Ticks collection is not
                            // changed while it is being enumerated; other tick kinds are left
                            // untouched.
                            foreach (CircularTickMarkCustom oldMark in customTickSet.Ticks.OfType<CircularTickMarkCustom>().ToList())
                            {
                                customTickSet.Ticks.Remove(oldMark);
                            }
                            foreach (CircularTickLabelCustom oldLabel in customTickSet.Ticks.OfType<CircularTickLabelCustom>().ToList())
                            {
                                customTickSet.Ticks.Remove(oldLabel);
                            }
                        }
                        // New labels and marks are added only after the old ones are gone, so
                        // reassigning never doubles the ticks.
                        SetCustomDecorationTemplates(gauge, tickMarks);

                        // Limit ranges are cleared here whenever tick marks are set and are
                        // rebuilt from the limits currently set on the scale.
                        gauge.Scales.FirstOrDefault().TickSets.FirstOrDefault().Ranges.Clear();
                        // Limits are read from the first scale, where the Limits attached property
                        // is set, so ranges assigned before the tick marks are restored here.
                        ObservableCollection<ILimitViewModel> currentLimits =
                            gauge.Scales.FirstOrDefault().GetValue(LimitsProperty) as ObservableCollection<ILimitViewModel>;
                        if (null != currentLimits)
                        {
                            foreach (ILimitViewModel limit in currentLimits)
                            {
                                // Every limit becomes one range through the shared converter, in
                                // list order.
                                gauge.Scales.FirstOrDefault().TickSets.FirstOrDefault().Ranges.Add((CircularRange)limitConverter.Convert(limit, typeof(CircularRange), new object(), CultureInfo.CurrentCulture));
                            }
                        }

                        // Minimum and Maximum are bound on the gauge to the tick-marks model, so
                        // later changes to those model values follow without reassigning.
                        Binding minimumBinding = CreateBinding(tickMarks, "Minimum", null);
                        Binding maximumBinding = CreateBinding(tickMarks, "Maximum", null);
                        
                        gauge.SetBinding(TickSetBase.MinimumProperty, minimumBinding);
                        gauge.SetBinding(TickSetBase.MaximumProperty, maximumBinding);
                    }
                }
            }
            catch (Exception ex)
            {
                UidRendererServiceLocator.Instance.Logger.Log(new LogEntry(string.Format("Exception: {0}", ex), TraceEventType.Error));
            }
        }

        /// <summary>
        /// Handler for the OnLimitsChanged event.
        /// </summary>
        private static void OnLimitsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Unlike the gauge handlers this one has no try block, so a failure here propagates to
            // the caller.
            CircularScale scale = null;
            ObservableCollection<ILimitViewModel> list = null;

            // The unset value and anything not an ObservableCollection of limits, including null,
            // leave the existing ranges as they are.
            if (e.NewValue == DependencyProperty.UnsetValue)
            {
                return;
            }

            if (!(e.NewValue is ObservableCollection<ILimitViewModel>) || null == sender)
            {
                return;
            }

            // The sender is expected to be the CircularScale that carries the attached value; its
            // first tick set receives the ranges.
            scale = sender as CircularScale;
            list = (ObservableCollection<ILimitViewModel>)e.NewValue;

            if (null != list)
            {
                // The previous ranges are always cleared; an empty list adds none.
                scale.TickSets.FirstOrDefault().Ranges.Clear();
                // With two limits the tick set ends up with exactly two ranges, since the old ones
                // were cleared just above.
                if (list.Count > 0)
                {
                    foreach (ILimitViewModel limit in list)
                    {
                        scale.TickSets.FirstOrDefault().Ranges.Add((CircularRange)limitConverter.Convert(limit, typeof(CircularRange), new object(), CultureInfo.CurrentCulture));
                    }
                }
            }
        }
        #endregion

        #region Helper methods
        /// <summary>
        /// Create Actipro.Wpf.GaugeTickMark
        /// </summary>
        /// <param name="gauge"></param>
        /// <param name="item"></param>
        /// <param name="resourceName"></param>
        /// <param name="binding"></param>
        static void SetDecorationTemplate(CircularGauge gauge, ITickMarksViewModel item, string resourceName, Binding binding)
        {
            // Without a gauge neither the style lookup nor the tick set is available, so nothing
            // is created.
            if(null == gauge)
            {
                return;
            }
            
            CircularTickMarkCustom tickMark = new CircularTickMarkCustom();
            // The style is looked up by resource key from the gauge upward; if no resource
            // matches, the cast yields null and the mark keeps its default look.
            tickMark.Style = gauge.TryFindResource(resourceName) as Style;

            // The binding carries an indexed path into the model, so this mark's value tracks one
            // element of a collection.
            tickMark.SetBinding(CircularTickMarkCustom.ValueProperty, binding);

            tickMark.DataContext = item;

            // A gauge without a scale or tick set discards the mark that was just built.
            CircularTickSet tickSet = gauge.Scales?.FirstOrDefault()?.TickSets?.FirstOrDefault();

            if (null == tickSet)
            {
                return;
            }

            tickSet.Ticks.Add(tickMark);
        }
        
        /// <summary>
        /// Creates gauge tick marks using the configured template and data.
        /// </summary>
        /// <param name="gauge">The <see cref="CircularGauge"/> to which
        /// the tick marks should be added.</param>
        /// <param name="item">The data to use for the tickmarks to be created.</param>
        static void SetCustomDecorationTemplates(CircularGauge gauge, ITickMarksViewModel item)
        {
            // The counts are read once per call, so a collection that later grows or shrinks
            // changes the ticks only when TickMarks is set again.
            int count = 0;
            int i = 0;
            int j = 0;

            // A null model adds nothing.
            if (null == item)
            {
                return;
            }

            if (item.MajorTickMarkLabelCollection != null)
            {
                // The label collection's count also sets how many major marks are made: five
                // labels give five labels and five major marks bound to MajorTickMarkCollection[0]
                // through [4].
                count = item.MajorTickMarkLabelCollection.Count();
                for (i = 0; i < count; i++)
                {
                    // Each label binds by index, so label i follows element i of the label
                    // collection.
                    string textValuePropertyPath = $"MajorTickMarkLabelCollection[{i}]";
                    Binding textValueBinding = CreateBinding(item, textValuePropertyPath, null);
                    CircularTickLabelCustom tickLabel = new CircularTickLabelCustom();
                    tickLabel.SetBinding(CircularTickLabelCustom.ValueProperty, textValueBinding);
                    // Value and Text share one binding, so a label is placed at the position given
                    // by its own text value.
                    tickLabel.SetBinding(CircularTickLabelCustom.TextProperty, textValueBinding);

                    if (null != gauge)
                    {
                        CircularScaleCollection scales = gauge.Scales;
                        if (null != scales)
                        {
                            // The label goes straight into the first tick set of the first scale,
                            // next to the marks added through SetDecorationTemplate.
                            scales.FirstOrDefault().TickSets.FirstOrDefault().Ticks.Add(tickLabel);
                        }
                    }

                    string majorPropertyPath = $"MajorTickMarkCollection[{i}]";
                    Binding majorTickMarkBinding = CreateBinding(item, majorPropertyPath, null);
                    string majorTickStyle = "TickMarkMajorCustomStyle";

                    // Major, micro and minor marks differ only in the style key and the collection
                    // they index into.
                    SetDecorationTemplate(gauge, item, majorTickStyle, majorTickMarkBinding);
                }
            }

            // Re-assign value each time it changes
            if (item.MicroTickMarkCollection != null)
            {
                // Three entries here yield three micro marks bound to MicroTickMarkCollection[0]
                // through [2], each styled by TickMarkMicroCustomStyle.
                count = item.MicroTickMarkCollection.Count();
                for (i = 0; i < count; i++)
                {
                    string microPropertyPath = $"MicroTickMarkCollection[{i}]";
                    Binding microTickMarkBinding = CreateBinding(item, microPropertyPath, null);
                    string microTickStyle = "TickMarkMicroCustomStyle";

                    SetDecorationTemplate(gauge, item, microTickStyle, microTickMarkBinding);
                }
            }

            if (item.MinorTickMarkCollection != null)
            {
                // Minor marks follow the same pattern with their own count, independent of the
                // major and micro counts.
                count = item.MinorTickMarkCollection.Count();
                for (j = 0; j < count; j++)
                {
                    string minorPropertyPath = $"MinorTickMarkCollection[{j}]";
                    Binding minorTickMarkBinding = CreateBinding(item, minorPropertyPath, null);
                    string minorTickStyle = "TickMarkMinorCustomStyle";

                    SetDecorationTemplate(gauge, item, minorTickStyle, minorTickMarkBinding);
                }
            }
        }
        #endregion

    }
}
