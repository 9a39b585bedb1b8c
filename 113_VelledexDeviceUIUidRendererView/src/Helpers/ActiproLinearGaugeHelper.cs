/*
 * Attached properties and factory methods that configure a linear gauge from a source view model.
 * Setting Axis on a gauge only switches it to vertical orientation. Setting Limits on a
 * LinearScale builds one tick set from the vertical axis minimum and maximum if the scale has
 * none, then rebuilds that tick set's ranges from the limits that share the view model's vertical
 * axis. The pointer factories build a bar or marker whose value follows the parameter's
 * Value.Data, whose colour follows the line settings, and whose tooltip shows the parameter's
 * Help.Data.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Linq;
using ActiproSoftware.Windows.Controls.Gauge;
using Velledex.CCS.Common.Data;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Chart;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.View.Helpers
{
    public class ActiproLinearGaugeHelper: HelperBase
    {
        #region [Properties]
        public static readonly DependencyProperty AxisProperty = DependencyProperty.RegisterAttached("Axis",
               typeof(ISourceViewModel), typeof(ActiproLinearGaugeHelper), new PropertyMetadata(OnAxisChanged));
        public static readonly DependencyProperty LimitsProperty = DependencyProperty.RegisterAttached("Limits",
             typeof(ISourceViewModel), typeof(ActiproLinearGaugeHelper), new PropertyMetadata(OnLimitsChanged));
        /// <summary>
        /// One converter instance is shared by every scale, so it turns each limit into a
        /// LinearRange for all gauges.
        /// </summary>
        private static Converters.LimitToRangeConverter limitConverter = new Converters.LimitToRangeConverter();
        #endregion

        #region Methods 
        public static void SetAxis(DependencyObject d, ISourceViewModel m)
        {
            d.SetValue(AxisProperty, m);
        }
        private static void OnAxisChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            // The Axis value itself is never read; any ISourceViewModel only triggers the
            // orientation change, and other values are ignored.
            if (e.NewValue == DependencyProperty.UnsetValue)
                return;
            if (e.NewValue is ISourceViewModel)
            {
                LinearGauge.SetOrientation(o, System.Windows.Controls.Orientation.Vertical);
            }
        }
        static ActiproLinearGaugeHelper()
        {
        }

        public static void SetLimits(DependencyObject d, ISourceViewModel m)
        {
            d.SetValue(LimitsProperty, m);
        }

        

            private static void OnLimitsChanged(DependencyObject o,DependencyPropertyChangedEventArgs args)
            {
                if (args.NewValue == DependencyProperty.UnsetValue)
                    return;
                // The target must be a LinearScale and the value a SourceViewModel, because both
                // are cast below.
                if (args.NewValue is ISourceViewModel && o != null)
                {
                    var linearScale=o as LinearScale;
                    var vm=(SourceViewModel)args.NewValue;
                    var limits=vm.Limits;
                    // A null or empty limit list leaves any existing tick sets and ranges
                    // untouched.
                    if(limits!=null && limits.Count>0)
                    {
                        // The tick set is created only once, so later Limits changes keep the
                        // first minimum and maximum even if the axis bounds change.
                        if(linearScale.TickSets.Count==0)
                        {
                            double max,min;
                            if(vm.VerticalAxis.MinimumValue!=null && vm.VerticalAxis.MinimumValue.Data!=null)
                            {
                                // If parsing fails, TryParse sets min to 0; a null bound instead
                                // falls back to 0 below.
                                double.TryParse(vm.VerticalAxis.MinimumValue.Data.ToString(), out min);
                            }
                            else
                            {
                                min=0;
                            }
                            if(vm.VerticalAxis.MaximumValue!=null && vm.VerticalAxis.MaximumValue.Data!=null)
                            {
                                // If parsing fails, TryParse sets max to 0, which differs from the
                                // fallback of 100 used when the bound is null; for example, a
                                // maximum of "abc" gives a 0–0 scale.
                                double.TryParse(vm.VerticalAxis.MaximumValue.Data.ToString(), out max);
                            }
                            else
                            {
                                max=100;
                            }
                            linearScale.TickSets.Add(new LinearTickSet { Minimum = min, Maximum = max });
                        }
                        // Only the first tick set is used, and its ranges are cleared first so
                        // that applying limits again does not duplicate them.
                        linearScale.TickSets.FirstOrDefault().Ranges.Clear();
                        foreach (var d in limits)
                        {
                            // Limits that belong to a different vertical axis are skipped, so one
                            // scale shows only the limits of its own axis.
                            if(d.VerticalAxis.Equals(vm.VerticalAxis))
                            {
                            // The converter gets a placeholder parameter and the current culture,
                            // and its result must be a LinearRange or the cast throws.
                            linearScale.TickSets.FirstOrDefault().Ranges.Add((LinearRange)limitConverter.Convert(d, typeof(LinearRange), new object(), System.Globalization.CultureInfo.CurrentCulture));
                            }
                        }
                    }
                }
        }
    

        /// <summary>
        /// Builds a bar pointer for one parameter, using resources looked up from ele; any
        /// exception during setup is swallowed, so a partly configured bar can be returned.
        /// </summary>
        private static LinearPointerBar CreateActiproLinearPointerBar(FrameworkElement ele, ISourceViewModel viewModel, IParameterViewModel parameter)
        {
            LinearPointerBar pointerBar = new LinearPointerBar();
            try
            {
                // A line type whose name contains "high" in any case fills the bar from the end
                // value; every other type fills it from the start value.
                if (MustBeDisplayed(viewModel.LineType, "High"))
                {
                    pointerBar.SetValue(ActiproSoftware.Windows.Controls.Gauge.LinearPointerBar.BarOriginProperty, ActiproSoftware.Windows.Controls.Gauge.PointerBarOrigin.EndValue);
                }
                else
                {
                    pointerBar.SetValue(ActiproSoftware.Windows.Controls.Gauge.LinearPointerBar.BarOriginProperty, ActiproSoftware.Windows.Controls.Gauge.PointerBarOrigin.StartValue);
                }
                // The value is re-read through the converter each time the parameter's Value.Data
                // changes.
                Binding valueBinding = CreateBinding(parameter.Value, "Data", new Velledex.DeviceUI.UidRenderer.View.Converters.ValueToTargetTypeConverter());

                Style style = ele.TryFindResource("LimitStyle") as Style;

                // The background depends on both LineType and LineColor, so a change to either one
                // re-runs the brush converter.
                MultiBinding lineTypeAndColorBinding = new MultiBinding();
                lineTypeAndColorBinding.Converter = new Velledex.DeviceUI.UidRenderer.View.Converters.UintLineColorToBrushConverter();
                lineTypeAndColorBinding.Bindings.Add(CreateBinding(viewModel, "LineType"));
                lineTypeAndColorBinding.Bindings.Add(CreateBinding(viewModel, "LineColor"));


                pointerBar.SetBinding(LinearPointerBar.ValueProperty, valueBinding);
                pointerBar.SetBinding(LinearPointerBar.BackgroundProperty, lineTypeAndColorBinding);
                // If the "LimitStyle" resource is not found, null is set and no explicit style
                // applies.
                pointerBar.SetValue(LinearPointerBar.StyleProperty, style);

                // An empty path binds the parameter object itself, which then becomes the tooltip
                // text block's DataContext.
                Binding helpValueContext = CreateBinding(parameter, string.Empty);
                Binding helpValueBinding = CreateBinding(parameter.Help, "Data", new Velledex.DeviceUI.UidRenderer.View.Converters.ValueToTargetTypeConverter());
                Style toolTipStyle = ele.TryFindResource("HelpDataTooltipStyle") as Style;


                TextBlock textBlock = new TextBlock();
                textBlock.SetBinding(TextBlock.TextProperty, helpValueBinding);
                textBlock.SetBinding(TextBlock.DataContextProperty, helpValueContext);

                System.Windows.Controls.ToolTip tooltip = new System.Windows.Controls.ToolTip();
                tooltip.SetValue(System.Windows.Controls.ToolTip.ContentProperty, textBlock);
                tooltip.SetValue(System.Windows.Controls.ToolTip.StyleProperty, toolTipStyle);
                pointerBar.ToolTip = tooltip;

            }
            catch (Exception) { }
            return pointerBar;
        }

        /// <summary>
        /// Builds a marker pointer the same way as the bar, but its colour comes from LineColor
        /// alone and it uses the "PointerMarkerStyle" resource.
        /// </summary>
        private static LinearPointerMarker CreateActiproLinearPointerMarker(FrameworkElement ele, ISourceViewModel viewModel, IParameterViewModel parameter)
        {
            LinearPointerMarker pointerMarker = new LinearPointerMarker();
            try
            {
                // This uses the same high or low origin rule as the bar pointer.
                if (MustBeDisplayed(viewModel.LineType, "High"))
                {
                    pointerMarker.SetValue(ActiproSoftware.Windows.Controls.Gauge.LinearPointerBar.BarOriginProperty, ActiproSoftware.Windows.Controls.Gauge.PointerBarOrigin.EndValue);
                }
                else
                {
                    pointerMarker.SetValue(ActiproSoftware.Windows.Controls.Gauge.LinearPointerBar.BarOriginProperty, ActiproSoftware.Windows.Controls.Gauge.PointerBarOrigin.StartValue);
                }
                Binding valueBinding = CreateBinding(parameter.Value, "Data", new Velledex.DeviceUI.UidRenderer.View.Converters.ValueToTargetTypeConverter());

                Binding color = CreateBinding(viewModel, "LineColor", new Velledex.DeviceUI.UidRenderer.View.Converters.UintToBrushConverter());

                Style style = ele.TryFindResource("PointerMarkerStyle") as Style;

                pointerMarker.SetBinding(ActiproSoftware.Windows.Controls.Gauge.Primitives.PointerBase.ValueProperty, valueBinding);
                pointerMarker.SetBinding(ActiproSoftware.Windows.Controls.Gauge.Primitives.PointerBase.BackgroundProperty, color);
                pointerMarker.SetValue(LinearPointerBar.StyleProperty, style);

                Binding helpValueContext = CreateBinding(parameter, string.Empty);
                Binding helpValueBinding = CreateBinding(parameter.Help, "Data", new Velledex.DeviceUI.UidRenderer.View.Converters.ValueToTargetTypeConverter());
                Style toolTipStyle = ele.TryFindResource("HelpDataTooltipStyle") as Style;


                TextBlock textBlock = new TextBlock();
                textBlock.SetBinding(TextBlock.TextProperty, helpValueBinding);
                textBlock.SetBinding(TextBlock.DataContextProperty, helpValueContext);

                System.Windows.Controls.ToolTip tooltip = new System.Windows.Controls.ToolTip();
                tooltip.SetValue(System.Windows.Controls.ToolTip.ContentProperty, textBlock);
                tooltip.SetValue(System.Windows.Controls.ToolTip.StyleProperty, toolTipStyle);
                pointerMarker.ToolTip = tooltip;

            }
            catch (Exception) { }
            return pointerMarker;
        }

        /// <summary>
        /// Returns true only when the scale has a first tick set and that tick set's Pointers
        /// collection is not null; it does not check whether the collection holds any pointers.
        /// </summary>
        private static bool ContainsPointer(LinearScale scale)
        {
            if (scale != null && scale.TickSets != null && scale.TickSets.FirstOrDefault() != null)
            {
                return scale.TickSets.FirstOrDefault().Pointers != null;
            }
            return false;
        }

        /// <summary>
        /// This is a case-insensitive substring test on the enum name; for example, with s =
        /// "High", any LineType whose name contains "HIGH" after upper-casing returns true.
        /// </summary>
        private static bool MustBeDisplayed(LineTypeEnum lt, string s)
        {
            s = s.ToUpper();
            return (lt.ToString().ToUpper().Contains(s));
        }
        #endregion
    }
}
