using System;

using SciChart.Charting.Model.DataSeries;

namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    /// <summary>
    /// Defines a viewmodel interface for a chart series.
    /// </summary>
    public interface ISeriesViewModel : IDisposable
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the waveform data series.
        /// </summary>
        IXyDataSeries<DateTime, double> DataSeries { get; set; }

        /// <summary>
        /// Gets or sets the sweep data series.
        /// </summary>
        IXyDataSeries<DateTime, double> DataSeriesSweep { get; set; }

        /// <summary>
        /// Gets or sets the limit data series.
        /// </summary>
        IXyDataSeries<DateTime, double> DataSeriesLimit { get; set; }

        /// <summary>
        /// Gets or sets the waveform source name.
        /// </summary>
        string SourceName { get; set; }

        /// <summary>
        /// Gets or sets the waveform data series name.
        /// </summary>
        string DataSeriesName { get; set; }

        /// <summary>
        /// Gets or sets the waveform data series help text.
        /// </summary>
        string DataSeriesHelp { get; set; }

        #endregion
    }
}
