/*
 * Adapts a device parameter that has an enumerated set of choices for a drop-down editor. The
 * constructor adds the item set and item value to the shared aggregate attribute list and wraps
 * each name in a facade over that aggregate. It also registers itself for error notification on
 * those two facades, on Class and on Size. Opening the drop-down depends on a host pre-edit
 * action: the async override decides whether to invoke it, and the completion callback opens the
 * list when the action succeeds. Disposal unsubscribes and disposes the four attribute models on a
 * background task.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Velledex.CCS.Common.Data;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters
{
    public class EnumeratedParameterViewModel : ParameterViewModel, IEnumeratedParameterViewModel
    {
        /// <summary>
        /// Set whenever IsDropDownOpen is set to true, and cleared only after a successful pre-edit
        /// completion; together with IsDropDownOpen it decides whether the pre-edit action runs.
        /// </summary>
        private bool _taskExecuted;
        private bool _isDropDownOpen;
        private bool _isDisposed;
        private IAttributeViewModel _EnumeratedItemSet;
        private IAttributeViewModel _EnumeratedItemValue;

        public IAttributeViewModel EnumeratedItemSet
        {
            get { return _EnumeratedItemSet; }
            set { _EnumeratedItemSet = value; }
        }

        public IAttributeViewModel EnumeratedItemValue
        {
            get { return _EnumeratedItemValue; }
            set { _EnumeratedItemValue = value; }
        }

        public bool IsDropDownOpen
        {
            get { return _isDropDownOpen; }
            set
            {
                // Only opening sets the flag, and closing leaves _taskExecuted as it was, so
                // setting true and then false leaves the pair at (true, false).
                if (value)
                {
                    _taskExecuted = true;
                }
                _isDropDownOpen = value;
            }
        }

        public EnumeratedParameterViewModel(IAttributeViewModelFactoryRegistry  attributeViewModelFactoryRegistry, IActionNotificationService hostActionNotificationService, IIsMarkedForTransferParameterHostCallback isMarkedForTransferParameterHostCallback, CCS.Client.Interfaces.IParameterBase uid, bool shouldShowVerticalParameters, ILogger logger ,IEventAggregator eventAggregator, bool isFromModifyCriticalParameterWindow)
            : base(attributeViewModelFactoryRegistry, hostActionNotificationService, isMarkedForTransferParameterHostCallback, uid, shouldShowVerticalParameters, logger, eventAggregator, isFromModifyCriticalParameterWindow)
        {
            List<string> additonalAggregateAttributeList = new List<string>()
                                                           {
                                                               "EnumeratedItemSet",
                                                               "EnumeratedItemValue"
                                                           };
            // These names are added before the facades below are created, so the aggregate
            // collects the two attributes that the facades look up by name.
            ParameterAggregateAttributeViewModel.AttributesToAggregate.AddRange(additonalAggregateAttributeList);
            AttributeViewModelFacade enumeratedItemSetVm = new AttributeViewModelFacade("EnumeratedItemSet", ParameterAggregateAttributeViewModel, logger, eventAggregator);
            AttributeViewModelFacade enumeratedItemValueVm = new AttributeViewModelFacade("EnumeratedItemValue", ParameterAggregateAttributeViewModel, logger, eventAggregator);
            EnumeratedItemSet = enumeratedItemSetVm;
            EnumeratedItemValue = enumeratedItemValueVm;
            RegisterCallbacks();
           
            // Both flags start false, so the first pre-edit request passes the check in
            // InvokePreEditActionAsync.
            _isDropDownOpen = false;
            _taskExecuted = false;
        }

        private void RegisterCallbacks()
        {
            Class.PropertyErrorNotificationCallback = this;
            EnumeratedItemSet.PropertyErrorNotificationCallback = this;
            EnumeratedItemValue.PropertyErrorNotificationCallback = this;
            Size.PropertyErrorNotificationCallback = this;
        }

        protected override async Task InvokePreEditActionAsync()
        {
            // The host action runs only when the two flags agree. At first the pair is (false,
            // false), so the action runs. After a successful completion the pair is (false, true),
            // and later calls are skipped. Setting IsDropDownOpen to true again gives (true,
            // true), and the action runs.
            if ((!_taskExecuted && !IsDropDownOpen) || (_taskExecuted && IsDropDownOpen))
            {
                await base.InvokePreEditActionAsync();
            }
        }

        protected override void OnInvokePreEditActionCompleted(IAsyncResult ar)
        {
            try
            {
                 Velledex.CCS.Common.Status.Status statusResult = HostActionNotificationService.EndInvokeActions(ar);
                 if (statusResult.IsSuccessful)
                 {
                     // The setter sets _taskExecuted to true, so the next line must come after it
                     // to leave the pair at (false, true). The setter raises no change
                     // notification, which is why OnPropertyChanged is called explicitly.
                     IsDropDownOpen = true;
                     _taskExecuted = false;
                     OnPropertyChanged("IsDropDownOpen");
                 }
                 else
                 {
                     // A failed status leaves the drop-down closed and is logged only at
                     // Information level.
                     Logger.Log(new LogEntry(string.Format("Failed to invoke to Host PreEditAction. StatusData: {0}", statusResult.StatusData), TraceEventType.Information));
                 }
            }
            catch(Exception ex)
            {
                Logger.Log(new LogEntry(string.Format("Failed to call EndInvokeActions for PreEdit Actions. Exception: {0}", ex), TraceEventType.Error));
            }
            // This call sits outside the try, so the base completion handling runs on success, on
            // failure and after an exception alike.
            base.OnInvokePreEditActionCompleted(ar);
        }

        protected override List<IAttributeViewModel> AddAdditionalAttributesSubscription()
        {
            return new List<IAttributeViewModel>()
                   {
                       EnumeratedItemSet,
                       EnumeratedItemValue,
                       Size
                   };
        }

        protected override void Dispose(bool disposing)
        {
            if (_isDisposed == true)
            {
                return;
            }

            if (disposing == true)
            {
                // The task is not awaited, so Dispose returns and base.Dispose runs before the
                // unsubscription and the attribute disposals finish.
                Task.Run(async () =>
                {
                    await UnsubscribeAsync();
                    EnumeratedItemSet.Dispose();
                    Class.Dispose();
                    Size.Dispose();
                    EnumeratedItemValue.Dispose();
                }).ConfigureAwait(false);
            }

            // The object is marked disposed even when disposing is false, so a later Dispose(true)
            // skips the cleanup task.
            _isDisposed = true;
            base.Dispose(disposing);
        }
    }
}
