using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Diagnostics;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Status;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Containers
{

    public partial class TopLevelMenuViewModel : ItemViewModel, IUidRenderer, 
                                   IDisposable,
                                   IPublishing<PublishContentResult, SubscribeToModelGoneResult>, 
                                   IDynamicItem, 
                                   IActionStateNotification,
                                   IItemViewModelDataInitialization,
                                   ISubscribable,
                                   IItemBehavior
    {
        /// <summary>
        /// Throws ArgumentException when s is not an IItemViewModel, before anything is logged or
        /// stored.
        /// </summary>
        public override void OnErrorNotify<T>(IEnumerable<ErrorState> errorStates, T s)
        {
            var sourceVM = s as IItemViewModel;
            if (sourceVM == null)
            {
                throw new ArgumentException("s is not of type of IItemViewModel!");
            }

            var msg = new StringBuilder();
            msg.Append("\"" + Label + "\" Top Level Container was notified with an error.");
            // A null errorStates is only skipped here; past the _initialized check, errorStates.ToList()
            // below throws on null.
            if (errorStates != null)
            {
                msg.Append("\n" + "ErrorStates: " + "\n\n");
                foreach (var errorState in errorStates.ToList())
                {
                    msg.Append(string.Format("\n{0}", errorState));
                }
            }

            // The error is logged and dropped while _initialized is set, so _errorsByItem, _rootErrors and UniqueError keep
            // their earlier contents.
            if (_initialized)
            {
                // If the top level container is still processing a publish while an error is received, then ignore the error!
                var logEntry = new RendererLogEntry.TopLevelContainerLogEntry("[TopLevelMenuViewModel] is still processing a publish while an error was received. The error will be ignored." + string.Format("\nError: {0}", msg),
                                                                              new List<string> { "OnErrorNotify" },
                                                                              TraceEventType.Information) { ExtendedProperties = { { "SourceStatus", sourceVM.Status } } };
                Logger.Log(logEntry);
                return;
            }

            Logger.Log(new RendererLogEntry.TopLevelContainerLogEntry(msg.ToString(), new List<string> { "OnErrorNotify" }, TraceEventType.Information) { ExtendedProperties = { { "SourceStatus", sourceVM.Status } } });

            // Every caller reaches this block only under lock _contentLockObj, so updating _errorsByItem and rebuilding
            // the combined list happen as one step per notification.
            lock (_contentLockObj)
            {
                // Create a copy of all the top level container associated errors
                // NOT the child ErrorStates
                var errors = errorStates.ToList();

                // _errorsByItem keeps one list per child view model that currently reports errors; an empty
                // report removes the child, so a recovered child stops adding errors.
                if (_errorsByItem.ContainsKey(sourceVM))
                {
                    // Update the ViewModel reference if it is saved in the dictionary
                    if (errors.Count > 0)
                    {
                        _errorsByItem[sourceVM].Clear();
                        _errorsByItem[sourceVM].AddRange(errors);
                    }
                    else
                    {
                        _errorsByItem.Remove(sourceVM);
                    }
                }
                else if (errors.Count > 0)
                {
                    // Lazy-spawn error list.
                    _errorsByItem.Add(sourceVM, errors);
                }

                // Push to primary error list
                List<ErrorState> childErrorStates = new List<ErrorState>();
                // The combined list can repeat a state reported by several children; duplicates
                // are removed when _rootErrors is rebuilt.
                foreach (var error in _errorsByItem.Values)
                {
                    childErrorStates.AddRange(error);
                }

                UpdateRootErrors(childErrorStates);
            }
        }
        /// <summary>
        /// Returns StatusData from this status first, then from each inner status depth-first, so
        /// the root data is always at index 0. Null StatusData entries are kept.
        /// </summary>
        protected List<object> ExtractStatusData(Status sourceStatus)
        {
            List<object> statusDataList = new List<object>();
            statusDataList.Add(sourceStatus.StatusData);
            if (sourceStatus.InnerStatuses != null
               && sourceStatus.InnerStatuses.Any())
            {
                foreach (var nextInnerStatus in sourceStatus.InnerStatuses)
                {
                    statusDataList.AddRange(ExtractStatusData(nextInnerStatus));
                }
            }
            return statusDataList;
        }
        /// <summary>
        /// Adds this container's own ErrorState unless it is None, then stores the distinct states
        /// in _rootErrors. For example, child lists {A, B} and {B} plus own state A give _rootErrors = {A, B}.
        /// </summary>
        private void UpdateRootErrors(List<ErrorState> errorStates)
        {
            if (base.ErrorState != ErrorState.NoError)
                errorStates.Add(base.ErrorState);

            _rootErrors.Clear();
            _rootErrors = errorStates.Distinct().ToList();

            // Only a failed subscription (ErrorSubscribing) produces a user-facing message; every
            // other state stays in _rootErrors but adds nothing to UniqueError.
            if (base.UniqueError != null)
            {
                base.UniqueError.Clear();
                foreach (var nextState in _rootErrors)
                {
                    var errorMessage = string.Empty;
                    if (nextState == ErrorState.ErrorSubscribing)
                    {
                        errorMessage = base.GetErrorMessage(nextState);
                    }

                    if (errorMessage != string.Empty)
                    {

                        base.UniqueError.Add(errorMessage);

                    }
                }
            }

            // The renderer callback is called even when UniqueError ends up empty, so it is also
            // told when errors have cleared.
            if (RendererErrorNotificationCallback != null)
                RendererErrorNotificationCallback.OnRendererError(this);
        }

        public void UpdateBehavior(IRendererBehavior rendererBehavior)
        {
            RendererBehavior = rendererBehavior;
        }

        private void ItemListSubscribingAsyncCompleted(RunWorkerCompletedEventArgs e)
        {
            Logger.Log(new RendererLogEntry.TopLevelContainerLogEntry("[" + GetType().Name + "] Container : " + Label + " -- Subscribing Published ItemList Ended",
                TraceEventType.Information));
        }

        private async Task<bool> CheckForUpdateAsync()
        {
            return await HasPendingPublishedContentAsync();
        }
    }
}
