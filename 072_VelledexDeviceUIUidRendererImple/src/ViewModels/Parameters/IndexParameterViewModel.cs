/*
 * View model for an index parameter: besides the behaviour it inherits, it exposes three more
 * attributes (item type, reference array descriptions and list of ranges) and controls when the
 * host's pre-edit action runs for its drop-down. The constructor registers the three attribute
 * names with the inherited aggregate attribute view model, wraps each name in a facade, and makes
 * this object the error callback for them and for the inherited Size attribute. Two flags tie
 * drop-down opening to pre-edit calls: opening the drop-down sets the indexing flag, and a
 * successful pre-edit reply clears it again. Disposal unsubscribes and disposes the same four
 * attributes on a background task.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters
{
    public class IndexParameterViewModel : ParameterViewModel, IIndexParameterViewModel
    {
        /// <summary>
        /// Set to true by the IsDropDownOpen setter whenever the drop-down opens, and cleared after
        /// a successful pre-edit reply; read only by the pre-edit gate.
        /// </summary>
        private bool _isIndexingWithArrays;
        private IAttributeViewModel _indexItemType;
        private IAttributeViewModel _indexedReferenceArrayDescriptions;
        /// <summary>
        /// Backing field for IsDropDownOpen; assigning it directly, as the constructor does, skips
        /// the side effect on the indexing flag.
        /// </summary>
        private bool _isDropDownOpen;
        private bool _isDisposed;
        private IAttributeViewModel _listOfRanges;

        public IAttributeViewModel IndexItemType
        {
            get
            {
                return _indexItemType;
            }
            set
            {
                _indexItemType = value;
            }
        }

        public IAttributeViewModel IndexedReferenceArrayDescriptions
        {
            get
            {
                return _indexedReferenceArrayDescriptions;
            }
            set
            {
                _indexedReferenceArrayDescriptions = value;
            }
        }

        public IAttributeViewModel ListOfRanges
        {
            get
            {
                return _listOfRanges;
            }
            set
            {
                _listOfRanges = value;
            }
        }        

        public bool IsDropDownOpen
        {
            get
            {
                return _isDropDownOpen;
            }
            set
            {
                // Only an open value touches the flag; closing leaves it as it was, so the
                // pre-edit gate stays shut until the drop-down opens again.
                if (value)
                {
                    // This happens because of refresh on device dictionary selection and PreEdit is invoked which is causing the dropdown to open twice.
                    _isIndexingWithArrays = true;
                }

                // The setter raises no change notification; callers that need one, such as the
                // pre-edit completion handler, raise it themselves.
                _isDropDownOpen = value;
            }
        }

        public IndexParameterViewModel(IAttributeViewModelFactoryRegistry attributeViewModelFactoryRegistry,
                                        IActionNotificationService hostActionNotificationService,
                                        IIsMarkedForTransferParameterHostCallback isMarkedForTransferParameterHostCallback,
                                        IParameterBase uid,
                                        bool shouldShowVerticalParameters,
                                        ILogger logger,
                                        IEventAggregator eventAggregator,
                                        bool isFromModifyCriticalParameterWindow) :
                                    base(attributeViewModelFactoryRegistry, hostActionNotificationService, isMarkedForTransferParameterHostCallback, uid, shouldShowVerticalParameters, logger, eventAggregator, isFromModifyCriticalParameterWindow)
        {
            List<string> attributesToAggregate = new List<string>()
            {
                "IndexedItemType",
                "IndexedReferenceArrayDescriptions",
                "ListOfRanges"
            };
            // The names must be registered with the shared aggregate before the facades below are
            // created for those same names.
            ParameterAggregateAttributeViewModel.AttributesToAggregate.AddRange(attributesToAggregate);
            AttributeViewModelFacade indexItemType = new AttributeViewModelFacade("IndexedItemType", ParameterAggregateAttributeViewModel, logger, eventAggregator);
            AttributeViewModelFacade indexedReferenceArrayDescriptions = new AttributeViewModelFacade("IndexedReferenceArrayDescriptions", ParameterAggregateAttributeViewModel, logger, eventAggregator);
            AttributeViewModelFacade listOfRanges = new AttributeViewModelFacade("ListOfRanges", ParameterAggregateAttributeViewModel, logger, eventAggregator);
            this.IndexItemType = indexItemType;
            this.IndexedReferenceArrayDescriptions = indexedReferenceArrayDescriptions;
            this.ListOfRanges = listOfRanges;

            // Must run after the three properties are assigned, because it dereferences them.
            SubscribeForNotificationCallbacks();

            this._isDropDownOpen = false;
            this._isIndexingWithArrays = false;
        }

        void SubscribeForNotificationCallbacks()
        {
            IndexItemType.PropertyErrorNotificationCallback = this;
            IndexedReferenceArrayDescriptions.PropertyErrorNotificationCallback = this;
            ListOfRanges.PropertyErrorNotificationCallback = this;
            Size.PropertyErrorNotificationCallback = this;
        }

        protected override async Task InvokePreEditActionAsync()
        {
            // Runs the base pre-edit only when both flags agree. Initially both are false, so it
            // runs; after a successful reply the drop-down is open and the flag is cleared, so a
            // repeat call is skipped; opening the drop-down again sets both to true and lets it
            // run; closed with the flag still set, it is skipped.
            if ((!_isIndexingWithArrays && !IsDropDownOpen) || (_isIndexingWithArrays && IsDropDownOpen))
            {
                await base.InvokePreEditActionAsync();
            }
        }

        protected override void OnInvokePreEditActionCompleted(IAsyncResult ar)
        {
            Velledex.CCS.Common.Status.Status status;
            try
            {
                // Any exception thrown here or from the base completion handler goes to the catch
                // below and is only logged, so the base handler is skipped when this call throws.
                status = HostActionNotificationService.EndInvokeActions(ar);

                if (status.IsSuccessful)
                {
                    // The setter turns the indexing flag on, and the next line turns it off again,
                    // leaving the drop-down open with the flag cleared; the notification is raised
                    // only after both are set.
                    IsDropDownOpen = true;
                    _isIndexingWithArrays = false;        //Delay Notification of Property Changes.
                    this.OnPropertyChanged("IsDropDownOpen");
                }
                else
                {
                    Logger.Log(new Velledex.CCS.Common.Logging.Interfaces.LogEntry(string.Format("Failed to invoke to Host PreEditAction. StatusData: {0}", status.StatusData), TraceEventType.Information));
                }

                // Called on both the success and failure paths, after this class has updated its
                // own state.
                base.OnInvokePreEditActionCompleted(ar);
            }
            catch (System.Exception exc)
            {
                Logger.Log(new Velledex.CCS.Common.Logging.Interfaces.LogEntry(string.Format("Failed to call EndInvokeActions for PreEdit Actions. Exception: {0}", exc), TraceEventType.Error));
            }
        }

        protected override List<IAttributeViewModel> AddAdditionalAttributesSubscription()
        {
            // Hands the base class the three facades and the inherited Size attribute, the same
            // four that get the error callback and are disposed below.
            return new List<IAttributeViewModel>() { IndexItemType, IndexedReferenceArrayDescriptions, ListOfRanges, Size };
        }

        protected override void Dispose(bool disposing)
        {
            if (_isDisposed)
            {
                return;
            }

            if (disposing)
            {
                // The task is not awaited, so the disposed flag and the base dispose below can run
                // before the unsubscribe and the attribute disposals have finished.
                System.Threading.Tasks.Task.Run(async () =>
                {
                    await UnsubscribeAsync();

                    IndexItemType.Dispose();
                    IndexedReferenceArrayDescriptions.Dispose();
                    ListOfRanges.Dispose();
                    Size.Dispose();
                }).ConfigureAwait(false);   // Since this is an known awaitable call done via dispose pattern - ConfigureAwait(false) is
                                            // done to prevent warning CA2007.
            }

            // Set for both values of disposing, so a second call returns at once.
            _isDisposed = true;

            // Base disposed is last statement here as all the attribute calling is required to called
            // finally to close the client subscription
            base.Dispose(disposing);
        }
    }
}
