/*
 * Builds label and help text pairs for trending-chart legends, trending-chart vertical axes and
 * meter gauges from source and parameter view models. Each method walks a `??` fallback chain
 * across several text properties. Most methods then copy the label into the help when the help
 * comes out null or empty. The methods are static, hold no state and can be called in any order.
 */
using System;
using System.Linq;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.CCS.Common.Data.Units;

namespace Velledex.DeviceUI.UidRenderer.View.Helpers
{
    public class ChartLabelsHelper
    {
        public static SourceMemberDescription GetSourceMemberDescription(ISourceViewModel source)
        {
            SourceMemberDescription memberDescription = new SourceMemberDescription();

            // A null Parameters counts as single-parameter, so only the multi-parameter branch
            // falls back to the source's own Label and Help; with two parameters and no
            // MemberDescription, source.Label becomes the label.
            bool isMultiParamSource = source.Parameters != null && source.Parameters.Count() > 1;

            if (isMultiParamSource)
            {
                memberDescription.Label = source.MemberDescription ?? source.Label ?? string.Empty;
                memberDescription.Help = source.MemberHelp ?? source.Help ?? string.Empty;
            }
            else
            {
                memberDescription.Label = source.MemberDescription ?? string.Empty;
                memberDescription.Help = source.MemberHelp ?? string.Empty;
            }

            // An empty help takes the label, so a tooltip shows at least the label text.
            if (string.IsNullOrEmpty(memberDescription.Help))
            {
                memberDescription.Help = memberDescription.Label;
            }

            return memberDescription;
        }

        public struct SourceMemberDescription
        {
            public string Label;
            public string Help;
        }

        public struct ChartLegend
        {
            public string Label;
            public string Help;
        }

        public static ChartLegend GetTrendingChartLegend(ISourceViewModel source, ParameterViewModel param)
        {
            ChartLegend chartLegend = new ChartLegend();

            // Parameters is enumerated here without a null check, so it must be non-null when this
            // overload is called.
            bool isSingleParamSource = source.Parameters.Count() == 1;

            if (isSingleParamSource)
            {
                // With one parameter, the source's member text wins over the parameter's legend
                // text; for example, a null source.MemberDescription and a param.LegendLabel of
                // "Flow" give the label "Flow".
                chartLegend.Label = source.MemberDescription ?? param.LegendLabel ?? param.MemberDescription;
                chartLegend.Help = source.MemberHelp ?? param.LegendHelp ?? param.MemberHelp;
            }
            else
            {
                // With several parameters, each legend comes from its own parameter, ending at the
                // parameter's Label.
                chartLegend.Label = param.LegendLabel ?? param.MemberDescription ?? param.Label;
                // Help.Data is read with null checks, so a missing Help or Data leaves the help
                // null.
                chartLegend.Help = param.LegendHelp ?? param.MemberHelp ?? param.Help?.Data?.ToString();
            }

            if (string.IsNullOrEmpty(chartLegend.Help))
            {
                chartLegend.Help = chartLegend.Label;
            }

            return chartLegend;
        }

        public struct ChartVerticalAxis
        {
            public string Label;
            public string Help;
            public string Units;
        }

        public static ChartVerticalAxis GetTrendingChartVerticalAxis(ISourceViewModel source)
        {
            ChartVerticalAxis chartVerticalAxis = new ChartVerticalAxis();

            // Without a VerticalAxis, the returned struct has all three fields null.
            if (source.VerticalAxis != null)
            {
                chartVerticalAxis.Label = source.VerticalAxis.Label?.Data?.ToString() ?? null;
                chartVerticalAxis.Help = source.VerticalAxis.Help?.Data?.ToString() ?? null;
                // ArithmeticUnits data contributes its Value; any other data contributes its
                // ToString; a missing Units or Data leaves Units null.
                chartVerticalAxis.Units = (source.VerticalAxis.Units?.Data is ArithmeticUnits ? ((ArithmeticUnits)source.VerticalAxis.Units.Data)?.Value : source.VerticalAxis.Units?.Data?.ToString()) ?? null;

                if (string.IsNullOrEmpty(chartVerticalAxis.Help))
                {
                    chartVerticalAxis.Help = chartVerticalAxis.Label;
                }
            }

            return chartVerticalAxis;
        }

        /// <summary>
        /// This overload has no source and no help-from-label fallback, so Help can stay null.
        /// </summary>
        public static ChartLegend GetTrendingChartLegend(ParameterViewModel param)
        {
            return new ChartLegend()
                    {
                        Label = param.LegendLabel ?? param.MemberDescription ?? param.Label,
                        Help = param.LegendHelp ?? param.MemberHelp ?? param.Help?.Data?.ToString()
                    };
        }

        /// <summary>
        /// isLabel flips the priority: the parameter's own Label and Help come first, and the
        /// legend text comes last.
        /// </summary>
        public static ChartLegend GetMeterGaugeLegend(ParameterViewModel param, bool isLabel = false)
        {
            ChartLegend meterGaugeLabel = new ChartLegend();
            if (isLabel)
            {
                meterGaugeLabel.Label = param.Label ?? param.MemberDescription ?? param.LegendLabel;
                // Help is dereferenced without a null check on both branches, so param.Help must
                // be non-null here.
                meterGaugeLabel.Help = param.Help.Data?.ToString() ?? param.MemberHelp ?? param.LegendHelp;
            }
            else
            {
                meterGaugeLabel.Label = param.LegendLabel ?? param.MemberDescription ?? param.Label;
                meterGaugeLabel.Help = param.LegendHelp ?? param.MemberHelp ?? param.Help.Data?.ToString();
            }

            return meterGaugeLabel;
        }

        public static SourceMemberDescription GetMeterGaugeSourceMemberDescription(ISourceViewModel source)
        {
            SourceMemberDescription meterGaugeSource = new SourceMemberDescription();

            // Unlike GetSourceMemberDescription, the source's Label and Help fallbacks apply
            // whatever the parameter count.
            meterGaugeSource.Label = source.MemberDescription ?? source.Label ?? string.Empty;
            meterGaugeSource.Help = source.MemberHelp ?? source.Help ?? string.Empty;

            if (string.IsNullOrEmpty(meterGaugeSource.Help))
            {
                meterGaugeSource.Help = meterGaugeSource.Label;
            }

            return meterGaugeSource;
        }
    }
}
