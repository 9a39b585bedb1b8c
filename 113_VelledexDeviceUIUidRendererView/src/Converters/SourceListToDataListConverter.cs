/*
 * Reshapes a bound list of source view models for the multi-axis chart. Convert drops limit-line
 * items and logs each one, recolours bar items, and then returns either the filtered flat list or
 * a nested list of groups. There is one group per distinct secondary-axis label/help pair and one
 * single-item group per primary-axis item, ordered by each group's first item. Bindings using this
 * converter must accept either a flat or a nested collection. ConvertBack passes values through
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using Velledex.CCS.Common.Data;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    /// <summary>
    /// Converter for converting trend data into acceptable format by the multi axis chart
    /// </summary>
    public class SourceListToDataListConverter : ConverterMarkupExtension<SourceListToDataListConverter>
    {
        /// <inheritdoc />
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var source = value as ObservableCollection<ISourceViewModel>;
            var graphViewModelList = new ObservableCollection<ISourceViewModel>();
            var sourceViewModelCollection = new ObservableCollection<ObservableCollection<ISourceViewModel>>();

            // A value of the wrong type or an unset binding yields an empty flat collection;
            // sorting the empty list adds nothing.
            if (source == null || value == DependencyProperty.UnsetValue)
            {
                return new ObservableCollection<ISourceViewModel>(graphViewModelList.OrderBy(t => t.MemberDescription ?? t.Label ?? string.Empty));
            }

            foreach (var item in source)
            {
                // Limit lines are identified by enum name text, so any member whose name contains
                // "limit" in any letter case is skipped.
                if (!IsNotLimitLineType(item.LineType))
                {
                    var rendererLogEntry = new ValueConvertersLogEntry("Skipping item. This is not a LIMIT line.", new List<string> { "SourceListToDataListConverter" }, TraceEventType.Information);
                    UidRendererServiceLocator.Instance.Logger.Log(rendererLogEntry);
                    continue;
                }

                if (item.LineType == LineTypeEnum.Bar)
                {
                    // The colour is parsed from a hex string and written to the series and to each
                    // non-null parameter. Every such parameter must implement
                    // IDisplayParameterViewModel, or the cast throws.
                    var color = uint.Parse("FFFFFF", NumberStyles.HexNumber);
                    item.LineColor = color;
                    foreach (var parameterViewModel in item.Parameters
                        .Where(viewModel => viewModel != null).ToList())
                    {
                        ((IDisplayParameterViewModel)parameterViewModel).Color = color;
                    }
                }

                graphViewModelList.Add(item);
            }

            // A single surviving item needs no grouping, so the flat list is returned unsorted.
            if (graphViewModelList.Count == 1)
            {
                return graphViewModelList;
            }

            // The key ignores the axis Id, so separate secondary axes with identical label and
            // help text merge into one group. Missing label or help text counts as an empty
            // string.
            var grouping = graphViewModelList
                .Where(t => t.VerticalAxis.Id != "YPrimary")
                .GroupBy(t => new
                {
                    Label = t.VerticalAxis.Label?.Data?.ToString() ?? string.Empty,
                    Help = t.VerticalAxis.Help?.Data?.ToString() ?? string.Empty,
                })
                .Select(g => new { g.Key.Label, g.Key.Help })
                .ToList();

            // Reached when every item sits on the primary axis or nothing survived filtering; the
            // flat, unsorted list is returned.
            if (grouping.Count == 0)
            {
                return graphViewModelList;
            }

            foreach (var group in grouping)
            {
                var itemList = graphViewModelList.Where(
                    t => t.VerticalAxis.Id != "YPrimary"
                    && (t.VerticalAxis.Label?.Data?.ToString() ?? string.Empty) == group.Label
                    && (t.VerticalAxis.Help?.Data?.ToString() ?? string.Empty) == group.Help).ToList();
                // Only a shared group has its first item's description and help taken from the
                // axis text, and that description then decides the group's sort position.
                if (itemList.Count > 1)
                {
                    itemList[0].MemberDescription = itemList[0].VerticalAxis?.Label?.Data?.ToString();
                    itemList[0].MemberHelp = itemList[0].VerticalAxis?.Help?.Data?.ToString();
                }

                sourceViewModelCollection.Add(new ObservableCollection<ISourceViewModel>(itemList));
            }

            // Each primary-axis item becomes its own one-item group, so primary series are never
            // merged.
            var primaryAxisItems = new ObservableCollection<ISourceViewModel>(graphViewModelList.Where(t => t.VerticalAxis.Id == "YPrimary"));
            for (int index = 0; index < primaryAxisItems.Count; index++)
            {
                sourceViewModelCollection.Add(this.CreateSourceViewModelCollection(primaryAxisItems[index]));
            }

            if (sourceViewModelCollection.Count <= 0)
            {
                return new ObservableCollection<ISourceViewModel>(graphViewModelList.OrderBy(t => t.MemberDescription ?? t.Label ?? string.Empty));
            }

            // Example: A on YPrimary, B and C on an axis labelled "Pressure", D on one labelled
            // "Temp". The groups are [B,C], [D] and [A]. B's description becomes "Pressure", and
            // the three groups sort by "Pressure", D's description or label, and A's description
            // or label.
            return new ObservableCollection<ObservableCollection<ISourceViewModel>>(
                sourceViewModelCollection.OrderBy(t => t[0].MemberDescription ?? t[0].Label ?? string.Empty));
        }

        /// <inheritdoc />
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // No reverse mapping exists, so the bound value is handed back as it is.
            return value;
        }

        /// <summary>
        /// Creates the source view model collection.
        /// </summary>
        /// <param name="sourceViewModel">The source view model.</param>
        /// <returns>ObservableCollection&lt;ISourceViewModel&gt;.</returns>
        private ObservableCollection<ISourceViewModel> CreateSourceViewModelCollection(ISourceViewModel sourceViewModel)
        {
            // Wraps one item so that a primary-axis series fits the same nested shape as the
            // secondary-axis groups.
            return new ObservableCollection<ISourceViewModel>() { sourceViewModel };
        }

        /// <summary>
        /// Determines whether the specified line type is not a limit line.
        /// </summary>
        /// <param name="lineType">Type of the line.</param>
        /// <returns>
        ///   <c>true</c> if the specified line type is not a limit line; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsNotLimitLineType(LineTypeEnum lineType)
        {
            return !lineType.ToString().ToUpper().Contains("LIMIT");
        }
    }
}
