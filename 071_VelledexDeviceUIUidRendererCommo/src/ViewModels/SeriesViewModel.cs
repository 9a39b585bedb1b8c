/*
 * Holds three timestamped value series for one chart source (main data, sweep and limit), together
 * with the source name and a display name and help text. The constructor creates every series
 * empty and sets every string to empty text. Dispose clears each series that holds points and
 * drops its reference.
 */
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using SciChart.Charting.Model.DataSeries;
using System;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    public class SeriesViewModel : ISeriesViewModel, IDisposable
    {
        public IXyDataSeries<DateTime, double> DataSeries { get => _dataSeries; set => _dataSeries = value; }
        public IXyDataSeries<DateTime, double> DataSeriesSweep { get => _dataSeriesSweep; set => _dataSeriesSweep = value; }
        public IXyDataSeries<DateTime, double> DataSeriesLimit { get => _dataSeriesLimit; set => _dataSeriesLimit = value; }
        public string SourceName { get => _sourceName; set => _sourceName = value; }

        IXyDataSeries<DateTime, double> _dataSeries;
        IXyDataSeries<DateTime, double> _dataSeriesSweep;
        IXyDataSeries<DateTime, double> _dataSeriesLimit;
        string _sourceName;
        string _dataSeriesName;
        string _dataSeriesHelp;

        /// <summary>
        /// Starts every series empty and every string as empty text, so readers of these properties
        /// need no null check until Dispose has run.
        /// </summary>
        public SeriesViewModel()
        {
            DataSeries = new XyDataSeries<DateTime, double>();
            DataSeriesSweep = new XyDataSeries<DateTime, double>();
            DataSeriesLimit = new XyDataSeries<DateTime, double>();
            SourceName = "";
            DataSeriesName = "";
            DataSeriesHelp = "";
        }

        /// <summary>
        /// Dispose object instance
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Dispose, do cleanup
        /// </summary>
        /// <param name="disposing"> true for Dispose()</param>
        private void Dispose(bool disposing)
        {
            // Cleanup happens only when the public Dispose passes true; nothing else in this class
            // calls this method.
            if (disposing)
            {
                // A series without points is neither cleared nor set to null, so after Dispose an
                // empty series stays assigned while a filled one becomes null. The same rule
                // applies to the sweep and limit series below.
                if (DataSeries != null)
                {
                    if (DataSeries.HasValues)
                    {
                        DataSeries.Clear();
                        DataSeries = null;
                    }
                }

                if (DataSeriesSweep != null)
                {
                    if (DataSeriesSweep.HasValues)
                    {
                        DataSeriesSweep.Clear();
                        DataSeriesSweep = null;
                    }
                }

                if (DataSeriesLimit != null)
                {
                    if (DataSeriesLimit.HasValues)
                    {
                        DataSeriesLimit.Clear();
                        DataSeriesLimit = null;
                    }
                }
            }
        }

        #region properties

        ///<inheritdoc/>
        public string DataSeriesName {
            get => _dataSeriesName;
            set => _dataSeriesName = value; }
        ///<inheritdoc/>
        public string DataSeriesHelp {
            get => _dataSeriesHelp;
            set => _dataSeriesHelp = value; }
        #endregion
    }
}
