/*
 * Exposes an axis minimum, maximum and scaling, along with observable tick positions at three
 * levels and major tick labels. UpdateTickValues refreshes these from a list of source view
 * models.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Velledex.CCS.Common.Data;

namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    public interface ITickMarksViewModel : IDisposable
    {
        double Minimum { get; }
        double Maximum { get; }
        ScalingEnum Scaling { get; }
        ObservableCollection<Double> MajorTickMarkCollection { get; }
        ObservableCollection<Double> MicroTickMarkCollection { get; }
        ObservableCollection<Double> MinorTickMarkCollection { get; }
        ObservableCollection<String> MajorTickMarkLabelCollection { get; }

        /// <summary>
        /// Each ISourceViewModel in the list carries its own scaling, limits and vertical axis.
        /// </summary>
        void UpdateTickValues(IList<ISourceViewModel> sourceList);
    }
}
