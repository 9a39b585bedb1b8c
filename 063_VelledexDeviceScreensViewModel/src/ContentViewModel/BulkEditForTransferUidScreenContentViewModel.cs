/*
 * Screen view model that tracks parameters being marked or unmarked for transfer during a bulk
 * edit. Until the renderer exists, or while it is not a TopLevelBulkEditForTransferMenuViewModel,
 * check and uncheck events are buffered in two dictionaries keyed by ParameterReferenceId.
 * CreateDeviceRenderer builds the renderer, replays the buffered events to it and then publishes
 * it as UidRendererViewModel. From then on, events go straight to the renderer, and IsEnabled
 * follows whether its visible parameter list is non-empty. syncRoot guards the buffers and
 * RendererLockObject guards the renderer reference.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceUI.BulkEdit.Implementation.ViewModels;
using Velledex.DeviceUI.BulkEdit.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velledex.DeviceScreens.ViewModel.ContentViewModel
{
    public class BulkEditForTransferUidScreenContentViewModel : BulkEditUidScreenContentViewModel
        , IIsMarkedForTransferParameterHostCallback
    {

        private bool _isDisposing;
        private readonly object syncRoot = new object();
        /// <summary>
        /// Each key sits in at most one of these two buffers, so only the latest check or uncheck
        /// for a parameter is kept.
        /// </summary>
        private readonly Dictionary<string, IParameterViewModel> markedParameters = new Dictionary<string, IParameterViewModel>();
        private readonly Dictionary<string, IParameterViewModel> unMarkedParameters = new Dictionary<string, IParameterViewModel>();

        public BulkEditForTransferUidScreenContentViewModel(IBulkEditNodeModelHandler bulkEditNodeModelHandler,
                                             IRendererBootstrapper bootstrapper,
                                             IDeviceMessenger messenger,
                                             ILogger logger,
                                             IDeviceScreenErrorHandler errorHandler,
                                             ISaveCancelServices saveCancelServices,
                                             INodeModelHandler nodeModelHandler,
                                             IRendererBehavior rendererBehavior,
                                         bool isSubwindow, string nodeBrowsePath)
        : base(bulkEditNodeModelHandler, bootstrapper, messenger, logger, errorHandler, saveCancelServices, nodeModelHandler, rendererBehavior, isSubwindow, nodeBrowsePath)
        {
            // Hands this instance to the host services as their bulk-edit parameter callback.
            _deviceScreenUidHostServices.UpdateBulkEditParameterHostCallBack(this);
        }



        protected override void CreateDeviceRenderer()
        {
            try
            {
                IIsMarkedForTransferParameterHostCallback callback = null;
                IBulkEditUidRenderer bulkEditUidRenderer =
                    BulkEditNodeModelHandler.CreateForTransferBulkEditUidRenderer(
                               BulkEditParameterViewModelFactory
                             , BulkEditParameterViewModelListProvider
                             , DeviceScreenUidHostServices
                             , this as IBulkEditHostCallback);

                // Initialization is started but not awaited, so the replay below may run while it
                // is still in progress.
                bulkEditUidRenderer.InitializeAsync();
                // The buffers are replayed only if the renderer also implements the mark callback;
                // otherwise they stay as they are.
                callback = bulkEditUidRenderer as IIsMarkedForTransferParameterHostCallback;

                if (callback != null)
                {
                    lock (syncRoot)
                    {
                        // ToList takes a snapshot of the values before iterating. Because a key is
                        // in only one buffer, replaying the marked ones first never overrides a
                        // later uncheck of the same parameter.
                        foreach (var parameter in markedParameters.Values.ToList())
                        {
                            callback.ParameterMarkedForEditCheckedAsync(parameter);
                        }

                        foreach (var parameter in unMarkedParameters.Values.ToList())
                        {
                            callback.ParameterMarkedForEditUncheckedAsync(parameter);
                        }
                    }
                }
             
                // The renderer is published only after the replay. Readers in the check and
                // uncheck methods therefore see either no menu or one that has already received
                // the buffered state.
                lock (RendererLockObject)
                {

                    UidRendererViewModel = bulkEditUidRenderer;
                }

                // The screen is enabled only when the new renderer has parameters to show.
                IsEnabled = CheckIfUidRendererHasParameters();
                IsLoading = false;
                DisplayType = DisplayTypeEnum.Unknown;
               
              }
            catch (Exception ex)
            {
                // Failures are reported as recoverable and the status becomes ErrorRefreshing. An
                // exception thrown before the assignment above leaves the previous
                // UidRendererViewModel in place.
                ErrorHandler.HandleError(GetType().Name, "CreateDeviceRenderer", DeviceScreenResource.ErrorOnRefreshRenderer, ex, Interfaces.ErrorDisposition.Recoverable, this, Interfaces.ErrorDisplayType.ErrorMessage);
                UpdateDeviceStatus(Interfaces.DeviceScreenStatus.ErrorRefreshing);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // A repeated Dispose call returns early, so the buffers are cleared and base.Dispose
            // runs only once.
            if (_isDisposing)
                return;

            lock (syncRoot)
            {
                if (markedParameters != null)
                {
                    markedParameters.Clear();
                }
                if (unMarkedParameters != null)
                {
                    unMarkedParameters.Clear();
                }

            }

            _isDisposing = true;
            base.Dispose(disposing);
        }

        public async Task ParameterMarkedForEditCheckedAsync(IParameterViewModel parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(nameof(parameter));
            }
            TopLevelBulkEditForTransferMenuViewModel bulkEditMenu = null;
            // The reference is read under the lock, but the call is awaited outside it, because C#
            // does not allow await inside a lock block.
            lock (RendererLockObject)
            {
                bulkEditMenu = UidRendererViewModel as TopLevelBulkEditForTransferMenuViewModel;
            }
            if (bulkEditMenu != null)
            {
                await bulkEditMenu.ParameterMarkedForEditCheckedAsync(parameter);
                // For example, if this check leaves the menu's visible list with two entries,
                // IsEnabled becomes true.
                IsEnabled = bulkEditMenu.BulkEditParameterListToView.Count > 0;
            }
            else
            {
                // Buffered path: checking parameter A and then unchecking it leaves A only in
                // unMarkedParameters. A later CreateDeviceRenderer then replays just the uncheck
                // for A.
                lock (syncRoot)
                {
                    var key = parameter.ParameterReferenceId;
                    if (unMarkedParameters.ContainsKey(key))
                    {
                        unMarkedParameters.Remove(key);
                    }
                    if (markedParameters.ContainsKey(key))
                    {
                        // Re-checking a key replaces the stored view model with the newest
                        // instance instead of throwing on a duplicate Add.
                        markedParameters[key] = parameter;
                    }
                    else
                    {
                        markedParameters.Add(key, parameter);
                    }
                }
            }
        }

        public async Task ParameterMarkedForEditUncheckedAsync(IParameterViewModel parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(nameof(parameter));
            }
            TopLevelBulkEditForTransferMenuViewModel bulkEditMenu = null;
            lock (RendererLockObject)
            {
                bulkEditMenu = UidRendererViewModel as TopLevelBulkEditForTransferMenuViewModel;
            }
            if (bulkEditMenu != null)
            {
                await bulkEditMenu.ParameterMarkedForEditUncheckedAsync(parameter);
                // If this uncheck empties the menu's visible list (count 0), IsEnabled becomes
                // false.
                IsEnabled = bulkEditMenu.BulkEditParameterListToView.Count > 0;
            }
            else
            {
                lock (syncRoot)
                {
                    var key = parameter.ParameterReferenceId;
                    // This mirrors the checked path: the key moves out of markedParameters so it
                    // is never present in both buffers.
                    if (markedParameters.ContainsKey(key))
                    {
                        markedParameters.Remove(key);
                    }
                    if (unMarkedParameters.ContainsKey(key))
                    {
                        unMarkedParameters[key] = parameter;
                    }
                    else
                    {
                        unMarkedParameters.Add(key, parameter);
                    }
                }
            }
        }

    }
}
