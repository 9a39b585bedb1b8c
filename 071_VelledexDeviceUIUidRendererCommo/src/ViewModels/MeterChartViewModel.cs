using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    /// <summary>
    /// MeterChartViewModel Abstract Class 
    /// </summary>
    public abstract class MeterChartViewModel : ChartViewModel
    {
        /// <summary>
        /// Enum that contains the tick marks count for different chart sizes
        /// </summary>
        protected enum TickMarkCountByChartSize
        {
            /// <summary>
            /// Extra small chart TickMark
            /// </summary>
            ExtraSmallChartTickMark = 2,
            /// <summary>
            /// Small chart TickMark
            /// </summary>
            SmallChartTickMark = 4,
            /// <summary>
            /// Default chart TickMark
            /// </summary>
            DefaultTickMarks = 10
        }

        #region Private Field

        /// <summary>
        /// True if Dispose has been called, false otherwise.
        /// </summary>
        private bool _disposed;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="MeterChartViewModel"/> class.
        /// </summary>
        /// <param name="hostActionNotificationService">IActionNotificationService</param>
        /// <param name="uid">Uid Reference</param>
        /// <param name="logger">Logger Reference</param>
        /// <param name="eventAggregator">EventAggregator Reference</param>
        /// <param name="limitsResolver">ILimitsResolver</param>
        /// <param name="uiPropertiesProvider">IUiPropertiesProvider</param>
        protected MeterChartViewModel(IActionNotificationService hostActionNotificationService, IUidBase uid, ILogger logger, IEventAggregator eventAggregator, ILimitsResolver limitsResolver, IUiPropertiesProvider uiPropertiesProvider) :
            base(hostActionNotificationService, uid, logger, eventAggregator, limitsResolver, uiPropertiesProvider)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MeterChartViewModel"/> class.
        /// </summary>
        /// <param name="hostActionNotificationService">IActionNotificationService</param>
        /// <param name="uid">uid reference</param>
        /// <param name="uidChartContent">UidChartContent</param>
        /// <param name="logger">Logger Reference</param>
        /// <param name="eventAggregator">Event Aggregator Reference</param>
        /// <param name="limitsResolver">ILimitsResolver</param>
        /// <param name="uiPropertiesProvider">IUiPropertiesProvider</param>
        protected MeterChartViewModel(IActionNotificationService hostActionNotificationService, IUidBase uid, IUidChartContent uidChartContent, ILogger logger, IEventAggregator eventAggregator, ILimitsResolver limitsResolver, IUiPropertiesProvider uiPropertiesProvider) :
            base(hostActionNotificationService, uid, uidChartContent, logger, eventAggregator, limitsResolver, uiPropertiesProvider)
        {
        }
        #endregion

        /// <summary>
        /// Default TickMats
        /// </summary>
        protected double DefaultTickMarksInterval
        {
            // With the default of 10 marks and the default axis range of 0 to 100, the marks fall
            // every 10 units. Despite its name, this value is a count of marks and not a spacing.
            get { return (double)TickMarkCountByChartSize.DefaultTickMarks; }
        }
        /// <summary>
        /// Default Min Axis values
        /// </summary>
        protected double DefaultMinAxisValue
        {
            get { return 0; }
        }
        /// <summary>
        /// Default Max Axis Values
        /// </summary>
        protected double DefaultMaxAxisValue
        {
            get { return 100; }
        }

        #region Public Methods

        /// <summary>
        /// Releases the resources and unsubscribes from the data source.
        /// </summary>
        /// <param name="disposing">Indicates whether to dispose the managed resource or not.</param>
        protected override void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                // The unsubscribe runs on the thread pool and is not awaited, so Dispose returns
                // before it finishes and any exception it throws goes unobserved. ConfigureAwait
                // here applies to the returned task only and has no effect.
                Task.Run(async () => await UnsubscribeAsync()).ConfigureAwait(false);
            }

            // Set before the base call so that a second Dispose returns at once and never queues a
            // second unsubscribe.
            _disposed = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Min Max Value Update Notify
        /// </summary>
        public virtual void MinMaxValueUpdateNotify()
        {
            try
            {
                // Any failure while recomputing tick marks is logged and swallowed, so a bad min
                // or max value does not escape into the caller.
                AssignTickMarks(SourceList);
            }
            catch (Exception ex)
            {
                Logger.Log(new ChartLogEntry(string.Format("Error on MinMaxValueUpdateNotify = {0}", ex), System.Diagnostics.TraceEventType.Error));
            }
        }

        /// <summary>
        /// Logs the current parameter values of the chart sources.
        /// </summary>
        public virtual Task LogCycleRefresh()
        {
            try
            {
                // An empty or null source list logs nothing and still returns a completed task.
                if (SourceList != null && SourceList.Any())
                {
                    foreach (var source in SourceList.Where(source => source != null))
                    {
                        // Only sources that report data are logged, one entry per non-null
                        // parameter; a source with three parameters gives three entries for each
                        // refresh.
                        if (source.Parameters != null && source.IsData())
                        {
                            foreach (var parameter in source.Parameters.Where(parameter => parameter != null))
                            {
                                // The "s" format gives a sortable local timestamp with no time
                                // zone, and the tag lets these entries be filtered from other
                                // chart logs.
                                Logger.Log(new ChartLogEntry(string.Format("InvokeRefresh {0} - Source {1}- {2}", DateTime.Now.ToString("s"), parameter.Label, parameter.Value.Data), new List<string> { "ChartCycleRefresh" }, TraceEventType.Information));
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Errors during logging are dropped without a log entry, so the caller always gets
                // a completed task and a refresh is never failed by logging.
                return Task.CompletedTask;
            }

            return Task.CompletedTask;
        }
        #endregion
    }
}
