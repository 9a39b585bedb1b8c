/*
 * Completes initialization of a parameter view model and returns a success status once done. It
 * calls UpdateStateIf with UpForInit and Initializing, reads the node's display flags, and works
 * out whether the parameter edits in write-as-one form. It then runs any pre-edit actions and
 * loads the parameter and value aggregate attributes. For bulk edit it loads the transfer and
 * download attributes, sets the handling mode, and marks the item Initialized. A private helper
 * returns an action attribute's actions, or an empty list when there is no attribute.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.AddressSpace;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Actions.Interfaces;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.AttributeHandlers;
using Velledex.DeviceUI.UidRenderer.Common.BrowsePath;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    /// <summary>
    /// Represents a common parameter shared between all platforms.
    /// </summary>
    public abstract partial class ParameterViewModel : ItemViewModel, IParameterViewModel, IItemViewModel, IDisposable, ISubscribable, IItemViewModelDataInitialization, IAttributeNotificationCallback, IParameterChangeNotification, ISubWindowViewModel, IContainSubWindowCallback, IDynamicItem, IActionStateNotification, IEquatable<ParameterViewModel>, IParameterValueChangeNotificationCallback, IIsMarkedForTransferCallback, IItemBehavior, ISourceParameter
    {
        /// <summary>
        /// Retrieves the actions of the given action attribute view model.
        /// Returns an empty list if there is no action attribute view model.
        /// </summary>
        private static async Task<List<IAction>> GetActionsAsync(ActionAttributeViewModel aActionAttribute)
        {
            // Starts as an empty list so callers get a usable, empty result when no attribute is
            // given.
            var actions = new List<IAction>();

            if (aActionAttribute != null)
            {
                actions = await aActionAttribute.GetActions();
            }

            return actions;
        }

        /// <summary>
        /// See <see cref="ICommunicateInitializationCompletion.InitializationCompletion"/>.
        /// </summary>
        public override async Task<Status> InitializationCompletion()
        {
            UpdateStateIf(ItemState.UpForInit, ItemState.Initializing);

            // The three display flags are set together while m_updateStateLock is held.
            lock (m_updateStateLock)
            {
                //Retrieve display labels setup
                if (UidNode is IUidParameter uidParameter)
                {
                    DisplayLabel = ExtractData<bool>(uidParameter.GetDisplayLabel(), true);
                    DisplayValue = ExtractData<bool>(uidParameter.GetDisplayValue(), true);
                    DisplayUnits = ExtractData<bool>(uidParameter.GetDisplayUnits(), true);
                }
            }

            // Reset first so the flag is false whenever the popup is not allowed, the node is
            // missing, or the parameter is read-only.
            HasWriteAsOneRelations = false;

            if (IsWriteAsOnePopupAllowed)
            {
                if (UidNode != null && !IsReadOnly)
                {
                    var result = UidNode.GetAllWriteAsOneParameters();
                    // Every condition must hold, so a successful status with an empty list still
                    // yields false. In that case WriteAsOneItems keeps its earlier value.
                    HasWriteAsOneRelations = result != null && result.Status != null && result.Status.IsSuccessful && result.ItemsList != null && result.ItemsList.Any();
                    if (HasWriteAsOneRelations)
                    {
                        lock (m_writeAsOneParametersLock)
                        {
                            WriteAsOneItems = result?.ItemsList;
                        }
                    }
                }

                // Write-as-one format needs relations and a layout rule whose format is anything
                // other than LABEL_OVER_VALUE. For example, relations found with LABEL_OVER_VALUE
                // give false.
                InWriteAsOneFormat = HasWriteAsOneRelations && LayoutRule != null && LayoutRule.LayoutFormatRule != LayoutFormat.LABEL_OVER_VALUE;
            }
            else
            {
                InWriteAsOneFormat = false;
            }

            if (PreEditParameterActions != null)
            {
                await (ExecutePreEditParameterActionsAsync());
            }

            await (ParameterAggregateAttributeViewModel.GetAllDataAsync(false));

            await (ParameterValueAggregateAttributeViewModel.GetAllDataAsync(false));

            // Logged after the value aggregate is loaded, so Value.Data reflects the fetched data.
            Logger.Log(new ParameterLogEntry($"Initialization for parameter completed:\n\tLabel:{Label}\n\tValue:{Value.Data}\n\tBrowse Name:{BrowseName}", TraceEventType.Information));

            //ReadOnly to user when...
            if (IsReadOnly)
            {
                Handling.SetData(AttributeHandlingEnum.AlwaysReadNeverSet);
            }

            //We need these before we move on so we know if we can allow for bulk and download
            if (IsForBulkEdit)
            {
                // Both bulk attributes are loaded before CanDownload is read below.
                await (ParameterIsMarkedForBulkTransferAggregateAttributeViewModel.GetAllDataAsync(false));

                await (ParameterCanDownloadAggregateAttributeViewModel.GetAllDataAsync(false));

                if ((bool)CanDownload.Data)
                {
                    // This raises IsForcedWritable before the check below, so a downloadable
                    // bulk-edit parameter ends up writable.
                    IsForcedWritable = true;
                }
            }

            //Writable to user when...
            if (IsForcedWritable)
            {
                // Runs after the read-only step, so when both apply AlwaysReadSet replaces
                // AlwaysReadNeverSet.
                Handling.SetData(AttributeHandlingEnum.AlwaysReadSet);
            }

            UpdateState(ItemState.Initialized);

            // Reached only when no awaited step throws. Exceptions propagate and leave the state
            // as Initialized was never set.
            return new Status(null, StatusType.Success, true);
        }
    }
}
