/*
 * Loads a chart view model's display state and values from its chart content, and ends its
 * subscriptions. UpdateChartContent marks the model busy and copies label, help, validity and
 * visibility from the content. It passes a usable source list to UpdateSourceList and then marks
 * the model ready. GetValues awaits GetChartContent before reading cycle time and length from
 * this.Content. UnsubscribeNodeAsync first unsubscribes each non-null source, then each stored
 * subscription id on the node under uidLock, and finally clears the id list.
 */
namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Client.Interfaces.Results;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status;
    using Velledex.CCS.Common.Subscription.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Common.Events;
    using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using System;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// Chart view model.
    /// </summary>
    public abstract partial class ChartViewModel : ComplexItemViewModel, IChartViewModel, IMinMaxChangeCallback
    {
        /// <summary>
        /// Updates the chart content.
        /// </summary>
        /// <returns>Async task.</returns>
        /// <param name="item">IItem.</param>
        public async Task UpdateChartContent(IUidContent item)
        {
            var logInfo = "UpdateChartContent :";
            // Content that is not chart content is ignored, and State is left unchanged.
            if (item is IUidChartContent)
            {
                var uidChartContent = (IUidChartContent)item;

                this.State = ItemState.BusyOperation;

                var labelResult = uidChartContent.GetLabel();

                // When the label read fails, the previous Label is kept and is still the one
                // written to the log.
                if (this.CheckReturnValue(labelResult))
                {
                    this.Label = labelResult.Data;
                }

                logInfo += this.Label;
                this.Logger.Log(new ChartLogEntry(logInfo, System.Diagnostics.TraceEventType.Information));

                var helpResult = uidChartContent.GetHelp();
                if (this.CheckReturnValue(helpResult))
                {
                    this.Help = helpResult.Data;
                }

                SingleResult<bool> validationResult = uidChartContent.GetValidity();
                bool isvalid = this.CheckReturnValue(validationResult);
                // Validity is true only when the read succeeded and its data is true; a failed
                // read sets false rather than keeping the old value.
                this.Validity = isvalid && (bool)validationResult.Data;

                // Visibility is read from the item passed in.
                SingleResult<bool> vresult = uidChartContent.GetVisibility();
                this.Visibility = this.ExtractData(vresult, true);

                ResultList<IUidSource> resultList = uidChartContent.GetSourceList();

                // Sources are updated only when the result, its successful status and its item
                // list are all present; otherwise the current sources stay as they are.
                if (resultList != null && resultList.Status.IsSuccessful && resultList.ItemsList != null)
                {
                    UidRendererServiceLocator.Instance.Logger.Log(new ChartLogEntry(string.Format("ChartViewModel: UpdateChartContent {0}", resultList.ItemsList.Count), System.Diagnostics.TraceEventType.Information));
                    await this.UpdateSourceList(resultList.ItemsList).ConfigureAwait(false);
                }

                // Done 
                this.State = ItemState.Ready;
            }
        }

        /// <summary>
        /// Get the values.
        /// </summary>
        /// <returns>Task.</returns>
        protected async Task GetValues()
        {
            // GetChartContent is awaited first because the reads below go through this.Content.
            await this.GetChartContent();

            var cycleTimeResult = this.Content.GetCycleTime();
            this.CycleTime = this.ExtractData(cycleTimeResult, 1000u);

            var mssResult = this.Content.GetLength();
            this.Length = this.ExtractData(mssResult, 600000);
        }

        /// <summary>
        /// Unsubscribe from the node.
        /// </summary>
        /// <returns>Status result</returns>
        protected async Task<Status> UnsubscribeNodeAsync()
        {
            // The returned status is success in every case; failed unsubscribes are only logged.
            Status returnValue = new Status(null, StatusType.Success, true);

            if (this.SourceList != null)
            {
                // Iterating over a ToList copy means a change to SourceList while awaiting a
                // source cannot break the enumeration.
                foreach (var source in this.SourceList.ToList())
                {
                    if (source != null)
                    {
                        await source.UnsubscribeAsync();
                    }
                }
            }

            var subList = this.SubscriptionIdList?.ToList();

            if (subList != null)
            {
                foreach (var subInfo in subList)
                {
                    // The lock is taken once per id rather than around the whole loop, so UidNode
                    // is checked for null again for each id.
                    lock (this.uidLock)
                    {
                        if (this.UidNode != null)
                        {
                            if (!((IUidChart)this.UidNode).Unsubscribe(subInfo).Status.IsSuccessful)
                            {
                                var logEntry = new LogEntry(
                                                 $"ChartViewModel-{this.Label} :" +
                                                 string.Format(
                                                     "Unsubscribe failed.  SubscriptionId: {0} \n",
                                                     subInfo),
                                                 System.Diagnostics.TraceEventType.Error);

                                this.Logger.Log(logEntry);
                            }
                            else
                            {
                                // UnsubscribeEvent is published only for ids that the node reports
                                // as successfully unsubscribed.
                                this.eventAggregator.GetEvent<UnsubscribeEvent>().Publish(subInfo);
                            }
                        }
                    }
                }

                // All ids are cleared, including those whose unsubscribe failed and those skipped
                // because UidNode was null.
                this.SubscriptionIdList.Clear();
            }

            return returnValue;
        }
    }
}
