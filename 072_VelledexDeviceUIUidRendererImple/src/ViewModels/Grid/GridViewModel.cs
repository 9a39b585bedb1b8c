/*
 * Turns a UID grid into a list of vector view models. InitializeDataAsync reads the content,
 * orientation and vectors, builds each vector with the grid's read-only flag, view and itself as
 * change callback, and then awaits the vectors' own initialization. Subscription calls go to the
 * vectors that are subscribable, and RefreshState and ResetFlags go to those that are dynamic.
 * Edits come back through Notify. The sub-window callback is kept and handed to current vectors
 * and to vectors built later, so it may be set before or after initialization.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Grid
{
    /// <summary>
    /// A grid of the UID: its vectors (rows or columns of values, after its orientation), each
    /// shown by a vector view model; edits of their values are handed on to the container.
    /// </summary>
    public class GridViewModel : ItemViewModel, IGridViewModel, IItemViewModelDataInitialization, IParameterValueChangeNotificationCallback, IDynamicItem
    {
        private readonly IUidGrid uidGrid;
        private readonly IActionNotificationService hostActionNotificationService;
        private readonly IEventAggregator eventAggregator;
        private ISubWindowLaunchNotificationCallback subWindowLaunchNotificationCallback;
        private OrientationEnum orientation;
        private string label;

        public GridViewModel(IActionNotificationService hostActionNotificationService, IUidBase uid, ILogger logger, IEventAggregator eventAggregator)
            : base(logger)
        {
            // A uid that is null or of another type makes the as-cast give null, which throws
            // here.
            uidGrid = uid as IUidGrid ?? throw new System.ArgumentException("uid is not of type IUidGrid!");
            this.hostActionNotificationService = hostActionNotificationService;
            this.eventAggregator = eventAggregator;
            // The label is read at construction with an empty fallback, and InitializeDataAsync
            // may replace it with the content's label.
            Label = ExtractData(uidGrid.GetLabel(), string.Empty);
        }

        public string Label
        {
            get => label;
            private set => RaiseAndSetIfChanged(nameof(Label), ref label, value);
        }

        /// <summary>
        /// The list is cleared and refilled on each InitializeDataAsync; it is getter-only, so
        /// bindings keep the same instance.
        /// </summary>
        public ObservableCollection<IVectorViewModel> VectorList { get; } = new ObservableCollection<IVectorViewModel>();

        public OrientationEnum Orientation
        {
            get => orientation;
            private set => RaiseAndSetIfChanged(nameof(Orientation), ref orientation, value);
        }

        /// <summary>True when a vector has a value edited and not yet written.</summary>
        public bool IsModified => VectorList.Any(vector => vector.IsModified);

        /// <summary>True when a vector has a heading to show.</summary>
        public bool IsHeadingVisible => VectorList.Any(vector => !string.IsNullOrEmpty(vector.Heading));

        /// <summary>
        /// This callback receives every vector edit passed on by Notify.
        /// </summary>
        public IParameterValueChangeNotificationCallback ParameterChangeNotificationCallback { get; set; }

        public IDataPointParameterValueChangedCallback DataPointParameterValueChangedCallback { get; set; }

        public ISubWindowLaunchNotificationCallback SubWindowLaunchNotificationCallback
        {
            get => subWindowLaunchNotificationCallback;
            set
            {
                // The value is stored before the loop, so vectors created later in
                // InitializeDataAsync receive it as well.
                subWindowLaunchNotificationCallback = value;
                foreach (var vector in VectorList)
                {
                    vector.SetSubWindowLaunchNotificationCallback(value);
                }
            }
        }

        /// <summary>
        /// Reads the grid's content: its orientation and a vector view model for each vector,
        /// whose values are then read.
        /// </summary>
        public async Task<Status> InitializeDataAsync()
        {
            // State moves from Initializing to Error or to ReadyForSubscription, and
            // InitiateSubscriptionAsync later sets Ready.
            State = ItemState.Initializing;
            var contentResult = uidGrid.GetContent();
            // Failure covers a missing result, a status that is not successful, or null data;
            // without any status a new Failure status is created.
            if (contentResult?.Status?.IsSuccessful != true || contentResult.Data == null)
            {
                Status = contentResult?.Status ?? new Status(null, StatusType.Failure, false);
                State = ItemState.Error;
                SetErrorState(ErrorState.ErrorLoading, true);
                return Status;
            }

            var content = contentResult.Data;
            // The current label is the fallback, and the orientation falls back to Horizontal.
            Label = ExtractData(content.GetLabel(), Label);
            Orientation = ExtractData(content.GetOrientation(), OrientationEnum.Horizontal);
            VectorList.Clear();
            var vectors = content.GetVectorList();
            // A failed vector list leaves the grid empty, yet the method still ends in Success.
            if (vectors?.Status?.IsSuccessful == true)
            {
                // Vector results that failed or carry no data are skipped one by one.
                foreach (var vector in vectors.ItemsList.Where(result => result?.Status?.IsSuccessful == true && result.Data != null))
                {
                    var vectorViewModel = new VectorViewModel(vector.Data, Logger, Orientation)
                    {
                        IsReadOnly = IsReadOnly,
                        View = View,
                        ParameterChangeNotificationCallback = this,
                    };
                    vectorViewModel.SetSubWindowLaunchNotificationCallback(SubWindowLaunchNotificationCallback);
                    VectorList.Add(vectorViewModel);
                }
            }

            // Only vectors implementing IItemViewModelDataInitialization are initialized, and
            // their returned statuses do not change the grid's Success.
            await Task.WhenAll(VectorList.OfType<IItemViewModelDataInitialization>().Select(vector => vector.InitializeDataAsync()));
            State = ItemState.ReadyForSubscription;
            Status = new Status(null, StatusType.Success, true);
            return Status;
        }

        public async Task<Status> InitiateSubscriptionAsync()
        {
            // Ready is set after the vectors finish, whatever State was before.
            await Task.WhenAll(VectorList.OfType<ISubscribable>().Select(vector => vector.InitiateSubscriptionAsync()));
            State = ItemState.Ready;
            return new Status(null, StatusType.Success, true);
        }

        public async Task<Status> UnsubscribeAsync()
        {
            await Task.WhenAll(VectorList.OfType<ISubscribable>().Select(vector => vector.UnsubscribeAsync()));
            return new Status(null, StatusType.Success, true);
        }

        /// <summary>A value of a vector was edited: the grid's modified state follows and the container is told.</summary>
        public void Notify(IParameterViewModel parameterViewModel, bool isEditInProgress)
        {
            // IsModified is computed from the vectors, so its change is raised here on every edit.
            OnPropertyChanged(nameof(IsModified));
            ParameterChangeNotificationCallback?.Notify(parameterViewModel, isEditInProgress);
        }

        public void RefreshState()
        {
            foreach (var vector in VectorList.OfType<IDynamicItem>())
            {
                vector.RefreshState();
            }
        }

        public void ResetFlags()
        {
            foreach (var vector in VectorList.OfType<IDynamicItem>())
            {
                vector.ResetFlags();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribing is started without waiting; the vectors are then disposed from a
                // copy of the list, and the list is emptied.
                Task.Run(async () => await UnsubscribeAsync()).ConfigureAwait(false);
                foreach (var vector in VectorList.ToList())
                {
                    vector.Dispose();
                }

                VectorList.Clear();
            }

            base.Dispose(disposing);
        }
    }
}
