/*
 * Handles published chart content, keeps the chart's sources in step with it, and defines value
 * equality for charts. Publish logs each result. On a successful status with content, it marks the
 * chart Ready and hands the content to UpdateChartContent on a background task; an exception sets
 * the error state. Sources are matched by Name, both when copying scaling from InitialSourceList
 * and when disposing sources, and disposal runs under _sourceListLock. Equality and the operators
 * compare Label, Help, Validity, ChartType and Visibility rather than references.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    public abstract partial class ChartViewModel : ComplexItemViewModel, IChartViewModel, IEquatable<ChartViewModel>
    {
        public override void Publish(PublishContentResult publishResult)
        {
            try
            {
                // Without any subscription id, publish results are ignored and only logged, and
                // the state is left as it is.
                if (SubscriptionIdList == null || SubscriptionIdList.Count == 0)
                {
                    Logger?.Log(new ChartLogEntry($"Publish - No successful subscription for Chart: {this.Label}"));
                    return;
                }

                string publishInfo = $"Publish Content Received: \nLabel:{Label} \nstate={publishResult.PublishState} \nid={publishResult.SubscriptionId} \ncontentvalue={publishResult.ContentValue}";

                if (Logger != null)
                {
                    ChartLogEntry logEntry = new ChartLogEntry($"Publish Content: \n\n{publishInfo}");
                    logEntry.ExtendedProperties.Add("Status", publishResult.Status);

                    Logger.Log(logEntry);
                }

                if (publishResult != null)
                {
                    // A null Status or one that is not successful leaves State unchanged and skips
                    // the update; only the log entry above records it.
                    if (publishResult.Status?.IsSuccessful == true)
                    {
                        State = ItemState.Ready;

                        if (publishResult.ContentValue != null)
                        {
                            // The cast throws if ContentValue is not an IUidChartContent, which
                            // lands in the catch and sets the error state.
                            IUidChartContent chartContent = (IUidChartContent)publishResult.ContentValue;

                            UidRendererServiceLocator.Instance.Logger.Log(new ChartLogEntry($"ChartViewModel: Publish {chartContent.GetLabel().Data} Validity: {chartContent.GetValidity().Data}"));

                            // The update runs on a thread-pool task that is not awaited, so
                            // Publish returns before the chart is updated, and exceptions raised
                            // inside UpdateChartContent do not reach the catch below.
                            _ = Task.Run(() => UpdateChartContent(chartContent));
                        }
                        else
                        {
                            Logger.Log(new LogEntry("Published Content is null!"));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Sets both State and the RenderingError flag so the chart reports the failure.
                State = ItemState.Error;
                SetErrorState(ErrorState.RenderingError, true);

                ChartLogEntry logEntry = new ChartLogEntry("An exception occurred on Publish(...)", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                Logger.Log(logEntry);
            }
        }

        private void RepopulateSourcesCurrentScaling()
        {
            //Copy over current scaling from Initial Source List that was used to populate Chart.

            try
            {
                foreach (var source in SourceList)
                {
                    // SingleOrDefault throws if two initial sources share a Name; that
                    // exception stops the loop, so sources after it keep their scaling, and only a
                    // log entry is written.
                    var initSource = InitialSourceList.SingleOrDefault(s => s.Name == source.Name);

                    // Sources with no initial source of the same Name keep their current scaling.
                    if (initSource != null)
                    {
                        source.CurrentScaling = initSource.CurrentScaling;
                    }
                }
            }
            catch (Exception)
            {
                Logger.Log(new ChartLogEntry("Error assigning CurrentScaling ", TraceEventType.Error));
            }
        }

        /// <summary>
        /// Disposes each source whose Name equals one of the given strings; the sources stay in
        /// SourceList. A null argument does nothing, and any exception is logged and stops the
        /// remaining names.
        /// </summary>
        private void RemoveSource(IEnumerable<string> sourceDisplayIndices)
        {
            if (sourceDisplayIndices != null)
            {
                try
                {

                    lock (_sourceListLock)
                    {
                        if (SourceList != null)
                        {
                            foreach (var sourceDisplayIndex in sourceDisplayIndices)
                            {
                                // ToList takes a snapshot so the search does not iterate
                                // SourceList itself; Find returns only the first source with that
                                // Name, so later sources sharing it are not disposed.
                                var source = SourceList.ToList().Find(s => s.Name == sourceDisplayIndex);

                                if (source != null)
                                {
                                    source.Dispose();
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    Logger.Log(new LogEntry("An exception occurred while processing the RemoveSource(...)", TraceEventType.Error));
                }
            }
        }

        public bool Equals(ChartViewModel chartViewModel)
        {
            return this == chartViewModel;
        }

        public override bool Equals(object other)
        {
            // The as cast yields null for objects that are not charts, and those compare unequal
            // to this instance.
            return this.Equals(other as ChartViewModel);
        }

        /// <summary>
        /// Combines the Label, Help and ChartType hashes with XOR, and a null string adds nothing;
        /// charts equal under == share these three values, so they always get the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = 0;

            if (Label != null)
            {
                hash ^= Label.GetHashCode();
            }

            if (Help != null)
            {
                hash ^= Help.GetHashCode();
            }

            hash ^= ChartType.GetHashCode();

            return hash;
        }

        /// <summary>
        /// When the parameter's ToString is exactly "Limits", the limits are rebuilt; any other
        /// value, including null, reprocesses the source list instead.
        /// </summary>
        public void MinMaxValueUpdateNotify(object parameters = null)
        {
            //Update limits
            if (parameters != null && parameters.ToString() == "Limits")
            {
                // Chart-level limits pass a null axis; each source with a vertical axis then gets
                // limits for that axis, and sources without one keep their old limits.
                Limits = new ObservableCollection<ILimitViewModel>(LimitsResolver.GetLimits(SourceList, null));

                foreach (var source in SourceList)
                {
                    if (source.VerticalAxis != null)
                    {
                        source.Limits = new ObservableCollection<ILimitViewModel>(LimitsResolver.GetLimits(SourceList, source.VerticalAxis));
                    }
                }
            }
            else
            {
                PostProcessSourceList(SourceList);
            }
        }

        public void UpdateBehavior(IRendererBehavior rendererBehavior)
        {
            RendererBehavior = rendererBehavior;
        }

        #region Operators
        public static bool operator ==(ChartViewModel chartViewModel1, ChartViewModel chartViewModel2)
        {
            // Covers the same instance and the case where both are null, which count as equal.
            if (ReferenceEquals(chartViewModel1, chartViewModel2))
            {
                return true;
            }

            // Casting to object makes these null checks bypass this overloaded operator, which
            // would otherwise call itself.
            if ((object)chartViewModel1 == null || (object)chartViewModel2 == null)
            {
                return false;
            }

            // Example: two separate charts with the same Label, Help, Validity, ChartType and
            // Visibility compare equal even though they are different objects.
            return chartViewModel1.Label == chartViewModel2.Label &&
                   chartViewModel1.Help == chartViewModel2.Help &&
                   chartViewModel1.Validity == chartViewModel2.Validity &&
                   chartViewModel1.ChartType == chartViewModel2.ChartType &&
                   chartViewModel1.Visibility == chartViewModel2.Visibility;
        }

        public static bool operator !=(ChartViewModel chartViewModel1, ChartViewModel chartViewModel2)
        {
            return !(chartViewModel1 == chartViewModel2);
        }
        #endregion
    }
}
