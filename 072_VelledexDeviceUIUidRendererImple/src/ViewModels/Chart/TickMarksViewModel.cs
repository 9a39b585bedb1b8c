/*
 * Works out the tick positions of a gauge scale from a range and fixed interval counts. The
 * results go into four observable collections, which Calculate clears and refills on every run.
 * The constructor calculates once with the default range of 0 to 100. UpdateTickValues replaces
 * the range and scaling with those of the first usable source axis and calculates again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.Utilities.Common.ViewModels;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Chart
{
    /// <summary>
    /// The tick marks of a gauge's scale: the range of its sources' vertical axis split into the
    /// given number of major intervals, each major interval into minor intervals and each minor
    /// interval into micro intervals, with a label at each major tick.
    /// </summary>
    public class TickMarksViewModel : BaseViewModel, ITickMarksViewModel
    {
        private readonly int majorIntervals;
        private readonly int minorPerMajor;
        private readonly int microPerMinor;
        private double minimum;
        private double maximum = 100;
        private ScalingEnum scaling = ScalingEnum.Linear;

        public TickMarksViewModel(int majorIntervals, int minorPerMajor, int microPerMinor)
        {
            // Counts below 1 are raised to 1, which keeps Calculate from dividing by zero. For
            // example, 0 major intervals gives one interval spanning the whole range.
            this.majorIntervals = Math.Max(1, majorIntervals);
            this.minorPerMajor = Math.Max(1, minorPerMajor);
            this.microPerMinor = Math.Max(1, microPerMinor);
            Calculate();
        }

        public double Minimum
        {
            get => minimum;
            private set => RaiseAndSetIfChanged(nameof(Minimum), ref minimum, value);
        }

        public double Maximum
        {
            get => maximum;
            private set => RaiseAndSetIfChanged(nameof(Maximum), ref maximum, value);
        }

        public ScalingEnum Scaling
        {
            get => scaling;
            private set => RaiseAndSetIfChanged(nameof(Scaling), ref scaling, value);
        }

        public ObservableCollection<double> MajorTickMarkCollection { get; } = new ObservableCollection<double>();

        public ObservableCollection<double> MinorTickMarkCollection { get; } = new ObservableCollection<double>();

        public ObservableCollection<double> MicroTickMarkCollection { get; } = new ObservableCollection<double>();

        public ObservableCollection<string> MajorTickMarkLabelCollection { get; } = new ObservableCollection<string>();

        /// <summary>
        /// Takes the range and scaling of the first source whose vertical axis has a usable range
        /// (maximum above minimum) and works the tick marks out again; without one the ticks stay.
        /// </summary>
        public void UpdateTickValues(IList<ISourceViewModel> sourceList)
        {
            // A null list counts as empty, and sources that are null or have no vertical axis are
            // skipped.
            foreach (var axis in (sourceList ?? new List<ISourceViewModel>()).Where(source => source?.VerticalAxis != null).Select(source => source.VerticalAxis))
            {
                // Both bounds must parse and the maximum must be strictly greater. An axis with
                // equal or reversed bounds is skipped and the next one is tried.
                if (TryGetDouble(axis.MinimumValue?.Data, out var min) && TryGetDouble(axis.MaximumValue?.Data, out var max) && max > min)
                {
                    Minimum = min;
                    Maximum = max;
                    // A missing scaling, or one that is not a ScalingEnum, falls back to Linear.
                    Scaling = axis.Scaling?.Data is ScalingEnum axisScaling ? axisScaling : ScalingEnum.Linear;
                    Calculate();
                    // Only the first usable axis is taken; any later axes are ignored.
                    return;
                }
            }
        }

        public void Dispose()
        {
            MajorTickMarkCollection.Clear();
            MinorTickMarkCollection.Clear();
            MicroTickMarkCollection.Clear();
            MajorTickMarkLabelCollection.Clear();
        }

        private void Calculate()
        {
            MajorTickMarkCollection.Clear();
            MinorTickMarkCollection.Clear();
            MicroTickMarkCollection.Clear();
            MajorTickMarkLabelCollection.Clear();

            // Example: range 0 to 100 with 5 major, 2 minor and 5 micro intervals gives major 20,
            // minor 10 and micro 2.
            double major = (Maximum - Minimum) / majorIntervals;
            double minor = major / minorPerMajor;
            double micro = minor / microPerMinor;
            // The loop includes i == majorIntervals so that both ends get a major tick and a
            // label. Five intervals give six ticks: 0, 20, 40, 60, 80 and 100.
            for (int i = 0; i <= majorIntervals; i++)
            {
                double value = Minimum + i * major;
                MajorTickMarkCollection.Add(value);
                // Labels use up to six significant digits in the current culture; for example, 100
                // gives "100".
                MajorTickMarkLabelCollection.Add(value.ToString("G6", CultureInfo.CurrentCulture));
                // The last major tick closes the scale, so no minor or micro ticks are placed
                // beyond Maximum.
                if (i == majorIntervals)
                {
                    break;
                }

                for (int j = 0; j < minorPerMajor; j++)
                {
                    double minorValue = value + j * minor;
                    // At j == 0 the minor tick would sit on the major tick, so it is skipped. With
                    // 2 minor intervals per major at 20, only 30 is added.
                    if (j > 0)
                    {
                        MinorTickMarkCollection.Add(minorValue);
                    }

                    // k runs from 1 to microPerMinor - 1, so micro ticks fall strictly between
                    // minor positions. With 5 micro intervals after 20, they are 22, 24, 26 and
                    // 28.
                    for (int k = 1; k < microPerMinor; k++)
                    {
                        MicroTickMarkCollection.Add(minorValue + k * micro);
                    }
                }
            }
        }

        private static bool TryGetDouble(object data, out double value)
        {
            value = 0;
            // The data is turned into an invariant-culture string and then parsed, so numeric
            // types and invariant-format strings both work. Null or unparseable data gives false
            // with the value 0.
            return data != null && double.TryParse(Convert.ToString(data, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }
    }
}
