/*
 * Turns a list of chart sources into ordered limit bands, each a LimitViewModel with a start and
 * end value on a vertical axis plus the source's color, label, help and visibility. GetLimits is
 * the entry point. With no id it builds bands for every axis. With an axis id it first copies that
 * axis's parsed minimum and maximum into AxisMinimumValue and AxisMaximumValue, then builds bands
 * for that axis only. IsUsingLegacyLimits chooses between FilterLimitsLegacy, which treats every
 * limit value as a band end, and FilterLimits, which splits lower-style and upper-style sources
 * into two chained groups; the stored axis bounds persist between calls, so one call's results can
 * depend on earlier ones.
 */
namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Chart
{
    using System.Collections.Generic;
    using System.Linq;
    using Velledex.CCS.Common.Data;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    public class ChartLimitsResolver : ILimitsResolver, IMinMaxChangeCallback
    {
        /// <summary>
        /// Outer bounds of the band list: the start of the first band and, in FilterLimits, the end
        /// of the last. They stay at 0 to 100 until GetLimits or FilterLimitsLegacy overwrites
        /// them.
        /// </summary>
        private double axisMinimumValue;
        private double axisMaximumValue = 100;
        /// <summary>
        /// Defaults to the legacy path, so GetLimits uses FilterLimitsLegacy unless this is set to
        /// false.
        /// </summary>
        private bool isUsingLegacyLimits = true;
        private ILogger logger;
        public double AxisMinimumValue
        {
            get { return axisMinimumValue; }
            set { axisMinimumValue = value; }
        }

        public double AxisMaximumValue
        {
            get { return axisMaximumValue; }
            set { axisMaximumValue = value; }
        }

        public bool IsUsingLegacyLimits
        {
            get { return isUsingLegacyLimits; }
            set { isUsingLegacyLimits = value; }
        }

        public ChartLimitsResolver(ILogger logger)
        {
            this.logger = logger;
        }

        public ChartLimitsResolver(ILogger logger, SourceListViewModel sourceList)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Returns an empty list when id is neither null nor an axis, or when no source qualifies.
        /// A source that isn't a SourceListViewModel leaves an empty list to loop over. The null-id
        /// path passes the original source on, and both filters return an empty list for it.
        /// </summary>
        public IEnumerable<ILimitViewModel> GetLimits(object source, object id)
        {
            var sourceList = new SourceListViewModel();
            if (source is SourceListViewModel)
            {
                sourceList = (SourceListViewModel)source;
            }

            if (id == null)
            {
                if (this.IsUsingLegacyLimits)
                {
                    return this.FilterLimitsLegacy(source, null);
                }
                else
                {
                    return this.FilterLimits(source, null);
                }
            }

            if (!(id is IAxisViewModel))
            {
                return new List<ILimitViewModel>();
            }

            // Only the first source that passes every check is used: its axis bounds are stored
            // and the method returns at once, so later sources on the same axis never update the
            // bounds.
            foreach (ISourceViewModel item in sourceList)
            {
                if (item.VerticalAxis == null)
                {
                    continue;
                }

                // The helper returns true for None, LowerOnly, UpperOnly and Range, so only
                // sources with some other line type reach the axis match.
                if (this.EachSourceHasSameLineType(item.LineType))
                {
                    continue;
                }

                if (!item.VerticalAxis.Equals((IAxisViewModel)id))
                {
                    continue;
                }

                // Bounds are parsed from the data's string form; a null or non-numeric value
                // leaves the previously stored bound in place instead of resetting it.
                if (item.VerticalAxis.MinimumValue.Data != null)
                {
                    double minimumValue;
                    if (double.TryParse(item.VerticalAxis.MinimumValue.Data.ToString(), out minimumValue))
                    {
                        this.AxisMinimumValue = minimumValue;
                    }
                }

                if (item.VerticalAxis.MaximumValue.Data != null)
                {
                    double maximumValue;
                    if (double.TryParse(item.VerticalAxis.MaximumValue.Data.ToString(), out maximumValue))
                    {
                        this.AxisMaximumValue = maximumValue;
                    }
                }

                if (this.IsUsingLegacyLimits)
                {
                    return this.FilterLimitsLegacy(source, item.VerticalAxis);
                }
                else
                {
                    return this.FilterLimits(source, item.VerticalAxis);
                }
            }

            return new List<ILimitViewModel>();
        }

        /// <summary>
        /// Builds bands in two groups from the sources on the given axis, or on all axes when axis
        /// is null. For example, lower values 30 and 10, upper values 90 and 70, and bounds 0 and
        /// 100 give 0–10, 10–30, 70–90 and 90–100; the span from 30 to 70 gets no band.
        /// </summary>
        public IEnumerable<ILimitViewModel> FilterLimits(object source, IAxisViewModel axis)
        {
            SourceListViewModel sourceList = null;
            List<ILimitViewModel> limits = null;
            List<ILimitViewModel> axisMinimumLimits = null;

            if (source is SourceListViewModel)
            {
                sourceList = (SourceListViewModel)source;
            }

            if (sourceList == null)
            {
                return new List<ILimitViewModel>();
            }

            limits = new List<ILimitViewModel>();
            axisMinimumLimits = new List<ILimitViewModel>();
            foreach (ISourceViewModel item in sourceList)
            {
                // First pass: None and LowerOnly sources mark where a band ends.
                if (item.LineType != LineTypeEnum.None && item.LineType != LineTypeEnum.LowerOnly)
                {
                    continue;
                }

                if (!(item.Parameters != null))
                {
                    continue;
                }

                if (!(item.Parameters.Count > 0))
                {
                    continue;
                }

                // The band value is the last parameter's data; a source whose last parameter is
                // missing, null or not numeric is dropped without error.
                if ((item.Parameters.Last().Value == null) || item.Parameters.Last().Value.Data == null)
                {
                    continue;
                }

                if (axis != null && (item.VerticalAxis == null || !item.VerticalAxis.Equals(axis)))
                {
                    continue;
                }

                double limitValue;
                if (!double.TryParse(item.Parameters.Last().Value.Data.ToString(), out limitValue))
                {
                    continue;
                }

                var row = new LimitViewModel();
                row.EndValue = limitValue;
                row.Background = item.LineColor;
                row.Help = item.Help;
                row.Label = item.Label;
                row.VerticalAxis = item.VerticalAxis;
                row.Visibility = item.Visibility;
                limits.Add(row);
            }

            // After sorting by end, each band starts where the one below it ends; the lowest start
            // is filled in later from AxisMinimumValue.
            if (limits.Count > 0)
            {
                limits = limits.OrderBy(x => x.EndValue).ToList();
                for (var i = 1; i < limits.Count; i++)
                {
                    limits.ElementAt(i).StartValue = limits.ElementAt(i - 1).EndValue;
                }
            }

            // Second pass: Range and UpperOnly sources mark where a band starts.
            foreach (ISourceViewModel item in sourceList)
            {
                if (item.LineType != LineTypeEnum.Range && item.LineType != LineTypeEnum.UpperOnly)
                {
                    continue;
                }

                if (!(item.Parameters != null))
                {
                    continue;
                }

                if (!(item.Parameters.Count > 0))
                {
                    continue;
                }

                if ((item.Parameters.Last().Value == null) || item.Parameters.Last().Value.Data == null)
                {
                    continue;
                }

                if (axis != null && (item.VerticalAxis == null || !item.VerticalAxis.Equals(axis)))
                {
                    continue;
                }

                double limitValue;
                if (!double.TryParse(item.Parameters.Last().Value.Data.ToString(), out limitValue))
                {
                    continue;
                }

                var limit = new LimitViewModel();
                limit.StartValue = limitValue;
                limit.Background = item.LineColor;
                limit.Help = item.Help;
                limit.Label = item.Label;
                limit.VerticalAxis = item.VerticalAxis;
                limit.Visibility = item.Visibility;
                axisMinimumLimits.Add(limit);
            }

            // After sorting by start, each band ends where the next one starts; the highest end is
            // filled in later from AxisMaximumValue.
            if (axisMinimumLimits.Count > 0)
            {
                axisMinimumLimits = axisMinimumLimits.OrderBy(x => x.StartValue).ToList();
                for (var j = 0; j < axisMinimumLimits.Count - 1; j++)
                {
                    axisMinimumLimits.ElementAt(j).EndValue = axisMinimumLimits.ElementAt(j + 1).StartValue;
                }
            }

            // Lower bands come first, so the first element is the lowest lower band when any
            // exist, otherwise the lowest upper band.
            var allLimits = new List<ILimitViewModel>();
            allLimits.AddRange(limits);
            allLimits.AddRange(axisMinimumLimits);

            // Overwrites the first start and the last end with the stored axis bounds. With a
            // single band, both of its ends come from the bounds, whatever its parsed value was.
            if (allLimits.Any())
            {
                allLimits.ElementAt(0).StartValue = this.AxisMinimumValue;
                allLimits.ElementAt(allLimits.Count - 1).EndValue = this.AxisMaximumValue;
            }

            return allLimits;
        }

        /// <summary>
        /// Treats every accepted source as a band end, whatever its line type, and chains all of
        /// them in one sorted list. For example, values 50 and 20 with AxisMinimumValue 0 give
        /// bands 0–20 and 20–50. Unlike FilterLimits, the last band keeps its own value as its end
        /// instead of AxisMaximumValue.
        /// </summary>
        public IEnumerable<ILimitViewModel> FilterLimitsLegacy(object source, IAxisViewModel axis)
        {
            SourceListViewModel sourceList = null;
            List<ILimitViewModel> limits = null;
            // Never reassigned, so the comparison further down only lets a negative axis minimum
            // replace AxisMinimumValue.
            double lastUsedLimit = 0;

            if (source is SourceListViewModel)
            {
                sourceList = (SourceListViewModel)source;
            }

            if (sourceList == null)
            {
                return new List<ILimitViewModel>();
            }

            limits = new List<ILimitViewModel>();

            foreach (ISourceViewModel item in sourceList)
            {
                if (item.LineType != LineTypeEnum.LowerOnly
                    && item.LineType != LineTypeEnum.None
                    && item.LineType != LineTypeEnum.UpperOnly
                    && item.LineType != LineTypeEnum.Range)
                {
                    continue;
                }

                // A null axis accepts sources from every axis; otherwise sources with no axis, or
                // on another axis, are skipped.
                if (axis != null && (item.VerticalAxis == null || !item.VerticalAxis.Equals(axis)))
                {
                    continue;
                }

                if (!(item.Parameters != null))
                {
                    continue;
                }

                if (!(item.Parameters.Count > 0))
                {
                    continue;
                }

                if ((item.Parameters.Last().Value == null) || item.Parameters.Last().Value.Data == null)
                {
                    continue;
                }

                double limitValue;
                if (!double.TryParse(item.Parameters.Last().Value.Data.ToString(), out limitValue))
                {
                    continue;
                }

                var row = new LimitViewModel();
                // Label and help come from the last parameter's legend text, so that parameter
                // must be a ParameterViewModel or the cast throws InvalidCastException.
                if (item.Parameters.Any())
                {
                    row.Label = ((ParameterViewModel)item.Parameters.Last()).LegendLabel;
                    row.Help = ((ParameterViewModel)item.Parameters.Last()).LegendHelp;
                }
                else
                {
                    row.Help = item.Help;
                    row.Label = item.Label;
                }

                row.EndValue = limitValue;
                row.Background = item.LineColor;
                row.VerticalAxis = item.VerticalAxis;
                row.Visibility = item.Visibility;
                limits.Add(row);

                // The band has already been added here; the checks below only decide whether this
                // source's axis minimum lowers the stored bound.
                if (item.VerticalAxis == null || item.VerticalAxis.MinimumValue.Data == null)
                {
                    continue;
                }

                double minimumValue;
                if (!double.TryParse(item.VerticalAxis.MinimumValue.Data.ToString(), out minimumValue))
                {
                    continue;
                }

                // For example, an axis minimum of -20 replaces a stored 0, while 5 leaves it
                // unchanged; the new value stays on the instance for later calls.
                if (minimumValue < lastUsedLimit)
                {
                    this.AxisMinimumValue = minimumValue;
                }
            }

            if (limits.Count > 0)
            {
                limits = limits.OrderBy(x => x.EndValue).ToList();
                for (var i = 1; i < limits.Count; i++)
                {
                    limits.ElementAt(i).StartValue = limits.ElementAt(i - 1).EndValue;
                }
            }

            // Only the lowest band's start comes from the stored minimum; the highest end is left
            // at its parsed value.
            if (limits.Any())
            {
                limits.ElementAt(0).StartValue = AxisMinimumValue;
            }

            return limits;
        }

        /// <summary>
        /// Returns true for the four line types that both filters handle, and false for any other
        /// value.
        /// </summary>
        private bool EachSourceHasSameLineType(LineTypeEnum incomingLineType)
        {
            switch (incomingLineType)
            {
                case LineTypeEnum.None:
                case LineTypeEnum.LowerOnly:
                case LineTypeEnum.UpperOnly:
                case LineTypeEnum.Range:
                    return true;
                default:
                    return false;
            }
        }

        public void MinMaxValueUpdateNotify(object parameters = null)
        {
        }
    }
}
