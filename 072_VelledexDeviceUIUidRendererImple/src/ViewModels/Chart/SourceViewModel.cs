/*
 * Wraps one chart source read from a CCS source object as a bindable view model. The constructor
 * copies the source's text, line and flag attributes into change-notifying properties and collects
 * its init, refresh and exit action lists. Parameter and vertical-axis child view models are built
 * through the shared item view model factory, subscribed in InitiateSubscriptionAsync under a lock
 * that guards State changes, and refreshed by InitializeDataAsync. Call order matters:
 * InvokeInitActionsAsync records whether init failed, and a failed init makes later refresh and
 * exit calls skip their actions. Equality compares attributes field by field, while the hash code
 * stays tied to object identity.
 */
namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Chart
{
    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Client.Interfaces.Data;
    using Velledex.CCS.Client.Interfaces.Results;
    using Velledex.CCS.Common.Actions;
    using Velledex.CCS.Common.Async;
    using Velledex.CCS.Common.Data;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status;
    using Velledex.CCS.Common.Subscription.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Common;
    using Velledex.DeviceUI.UidRenderer.Common.Behaviors;
    using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Resources;
    using Velledex.Utilities.Common;
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;

    public partial class SourceViewModel : ItemViewModel, ISourceViewModel, IEquatable<SourceViewModel>, IActionStateNotification
    {
        #region Private Fields

        /// <summary>
        /// Guards the State transitions in InitiateSubscriptionAsync, so the check of the current
        /// state and the move to Subscribing or Ready happen as one step.
        /// </summary>
        private readonly object updateLockObj = new object();

        private string label;
        private ObservableCollection<ILimitViewModel> limits;
        private string help;
        private string memberDescription;
        private string memberHelp;
        private string name;
        private IAxisViewModel vertiAxis;
        private bool validity;
        private bool visibility;
        private bool emphasis;
        private LineTypeEnum lineType;
        private uint lineColor;
        private ParameterListViewModel parameters;
        private IEnumerable<IUidAction> initActionsData;
        private IEnumerable<IUidAction> refreshActionsData;
        private IEnumerable<IUidAction> exitActionsData;
        /// <summary>
        /// Set by InvokeInitActionsAsync from the init result and read by the refresh and exit
        /// methods, which skip their actions while it is true.
        /// </summary>
        private bool isInitAborted;
        /// <summary>
        /// Set by InvokeRefreshActionsAsync and used there to hide or show the source's parameters.
        /// </summary>
        private bool isRefreshAborted;
        private ScalingEnum scaling;
        /// <summary>
        /// The CCS source object given to the constructor; the configure methods read the axis and
        /// member parameters from it.
        /// </summary>
        private IUidSource source;

        protected IActionNotificationService HostActionNotificationService;
        protected IRendererBehavior RendererBehavior;

        /// <summary>
        /// Set at the end of Dispose so a second call returns at once.
        /// </summary>
        private bool isDisposed;
        #endregion

        #region Public Properties

        /// <summary>
        /// This propety gives the Label attribute value.
        /// This attribute is used to get the Source label.
        /// </summary>
        public string Label
        {
            get => label;
            set => this.RaiseAndSetIfChanged(ref this.label, value);
        }

        public ObservableCollection<ILimitViewModel> Limits
        {
            get => limits;
            set => this.RaiseAndSetIfChanged(ref this.limits, value);
        }

        /// <summary>
        /// Help attribute value is given by this property. 
        /// It gives help information about the Label of this Plot.
        /// </summary>
        public string Help
        {
            get => help;
            set => this.RaiseAndSetIfChanged(ref this.help, value);
        }

        public string MemberDescription
        {
            get => memberDescription;
            set => this.RaiseAndSetIfChanged(ref this.memberDescription, value);
        }

        public string MemberHelp
        {
            get => memberHelp;
            set => this.RaiseAndSetIfChanged(ref this.memberHelp, value);
        }

        /// <summary>
        /// Name attribute is used to identify a sourece.
        /// This property gives name of a source.
        /// </summary>
        public string Name
        {
            get => name;
            set => this.RaiseAndSetIfChanged(ref this.name, value);
        }

        /// <summary>
        /// Vertical axis UI properties to be used while rendering
        /// </summary>
        public IAxisViewModel VerticalAxis
        {
            get => vertiAxis;
            set => this.RaiseAndSetIfChanged(ref this.vertiAxis, value);
        }

        /// <summary>
        /// This property indicates whether the the source is valid.
        /// </summary>
        public bool Validity
        {
            get => validity;
            set => this.RaiseAndSetIfChanged(ref this.validity, value);
        }

        /// <summary>
        /// Visibility indicates whether the source should be displayed or not.
        /// </summary>
        public bool Visibility
        {
            get => visibility;
            set => this.RaiseAndSetIfChanged(ref this.visibility, value);
        }

        /// <summary>
        /// This property is used to indicate whether to emphasize this source.
        /// </summary>
        public bool Emphasis
        {
            get => emphasis;
            set => this.RaiseAndSetIfChanged(ref this.emphasis, value);
        }

        /// <summary>
        /// Indicates the line type of the source.
        /// </summary>
        public LineTypeEnum LineType
        {
            get => lineType;
            set => this.RaiseAndSetIfChanged(ref this.lineType, value);
        }

        /// <summary>
        /// Whole line color of a source, whenever a source has no independent data.
        /// </summary>
        public uint LineColor
        {
            get => lineColor;
            set => this.RaiseAndSetIfChanged(ref this.lineColor, value);
        }

        /// <summary>
        /// To store all the UidParameter object associated with the 
        /// source.
        /// </summary>
        public ParameterListViewModel Parameters
        {
            get => parameters;
            set => this.RaiseAndSetIfChanged(ref this.parameters, value);
        }

        /// <summary>
        /// This property stores all actions of source that should be 
        /// invoked only when their state set to init including their children.
        /// </summary>
        public IEnumerable<IUidAction> InitActionListData
        {
            get => this.initActionsData;
            set => this.RaiseAndSetIfChanged(ref this.initActionsData, value);
        }

        /// <summary>
        /// This property stores all actions of source that should be
        /// invoked only when their state set to Refresh including their children.
        /// </summary>
        public IEnumerable<IUidAction> RefreshActionListData
        {
            get => this.refreshActionsData;
            set => this.RaiseAndSetIfChanged(ref this.refreshActionsData, value);
        }

        /// <summary>
        /// This property stores all actions of source that should be
        /// invoked only when their state set to Exit including their children.
        /// </summary>
        public IEnumerable<IUidAction> ExitActionListData
        {
            get => this.exitActionsData;
            set => this.RaiseAndSetIfChanged(ref this.exitActionsData, value);
        }

        /// <summary>
        /// This property indicates whether the init actions of a source
        /// did not complete successfully.
        /// </summary>
        public bool IsInitAborted
        {
            get => this.isInitAborted;
            set => this.RaiseAndSetIfChanged(ref this.isInitAborted, value);
        }

        /// <summary>
        /// This indicates whether the refresh actions of a source
        /// did not complete successfully.
        /// </summary>
        public bool IsRefreshAborted
        {
            get => this.isRefreshAborted;
            set => this.RaiseAndSetIfChanged(ref this.isRefreshAborted, value);
        }

        /// <summary>
        /// Scaling indicates whether to apply linear or logarithm scaling 
        /// while plotting the source.
        /// </summary>
        public ScalingEnum CurrentScaling
        {
            // Unlike the other properties, the setter writes the field directly and raises no
            // change notification.
            get => scaling;
            set => scaling = value;
        }
        #endregion

        #region Constructors
        public SourceViewModel(IActionNotificationService hostActionNotificationService, 
                               IUidSource uid, ILogger logger)
            :base(logger)
        {
            // The uid argument is checked before the notification service, so when both are null
            // the exception names uid.
            if (uid == null)
            {
                throw new ArgumentNullException(nameof(uid));
            }

            if (hostActionNotificationService == null)
            {
                throw new ArgumentNullException(nameof(hostActionNotificationService));
            }


            HostActionNotificationService = hostActionNotificationService;

            // All three behavior flags start false; InitializeDataAsync reads
            // RefreshChartOnInitData from this object.
            RendererBehavior = new RendererBehavior(false, false, false);

            this.source = uid;

            isInitAborted = false;

            // Values are assigned through the property setters, so each one raises a change
            // notification during construction.
            Label = ExtractData<string>(source.GetLabel());
            Help = ExtractData<string>(source.GetHelp());
            MemberDescription = ExtractData<string>(source.GetMemberDescription());
            MemberHelp = ExtractData<string>(source.GetMemberHelp());
            Name = ExtractData<string>(source.GetName());
            // Line type and line color pass an extra second argument to ExtractData, unlike the
            // other attributes.
            LineType = ExtractData<LineTypeEnum>(source.GetLineType(), LineTypeEnum.DataLine);
            LineColor = ExtractData<uint>(source.GetLineColor(), uint.MaxValue);
            Validity = ExtractData<bool>(source.GetValidity());
            Visibility = ExtractData<bool>(source.GetVisibility());
            Emphasis = ExtractData<bool>(source.GetEmphasis());

            // Each call returns a new list, so the three action properties are never null, even
            // when fetching a list fails.
            InitActionListData = GetActionFromListData(source.GetInitActionList(), "InitActionList");
            RefreshActionListData = GetActionFromListData(source.GetRefreshActionList(), "RefreshActionList");
            ExitActionListData = GetActionFromListData(source.GetExitActionList(), "ExitActionList");
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Configures Vertical axis Child UID object to its specific ViewModels
        /// </summary>
        private Task ConfigureVerticalAxisUidAsync(IUidSource uidSource)
        {
            // Reads the axis from the stored source field.
            var verticalAxisUidResult = ExtractData<IUidAxis>(source.GetVerticalAxis());
            if (verticalAxisUidResult != null)
            {
                // The factory picks the concrete view model for the axis object; read-only mode
                // and view source are copied from this source so the axis behaves the same way.
                IItemViewModel axisViewModel =
                    UidRendererServiceLocator.Instance.MainItemViewModelFactory.
                    CreateItemViewModel(verticalAxisUidResult);

                if (axisViewModel != null)
                {
                    axisViewModel.IsReadOnly = IsReadOnly;
                    axisViewModel.View = View;

                    // The as-cast leaves VerticalAxis null if the factory returns a view model
                    // that is not an axis; if the factory returns null, VerticalAxis keeps its
                    // earlier value.
                    VerticalAxis = axisViewModel as IAxisViewModel;
                }
            }
            else
            {
                // With no axis on the source, a default axis named YPrimary is used so
                // VerticalAxis is still set.
                VerticalAxis = new DefaultChartAxisViewModel("YPrimary");
            }

            // All the work is synchronous; the method returns an already completed task.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Configures UidParameter object to its specific ViewModels and
        /// adds them into parameter list of source ViewModel
        /// </summary>
        /// <param name="uidSource">Source object from CCS Service</param>
        private Task ConfigureParameterListAsync(IUidSource uidSource)
        {
            
            // Parameters are collected into a new list and assigned once at the end, so bindings
            // see one change; a failed fetch still leaves an empty list, not null.
            var paramDataCollection = new ParameterListViewModel();

            ResultList<IUidMemberParameter> memberParameterListResult = source.GetMemberParameterList();

            // Iterate through each IUidParameter object present in uidSource
            if (memberParameterListResult.Status.IsSuccessful)
            {
                foreach (SingleResult<IUidMemberParameter> uidMemberParameter in memberParameterListResult.ItemsList)
                {
                    // The factory may return null for a member parameter it cannot map; those are
                    // skipped rather than added.
                    IItemViewModel parameterViewModel = UidRendererServiceLocator.Instance.
                    MainItemViewModelFactory.CreateItemViewModel((IUidBase)uidMemberParameter.Data);

                    if (parameterViewModel == null)
                    {
                        continue;
                    }

                    parameterViewModel.IsReadOnly = IsReadOnly;
                    parameterViewModel.View = View;

                    //Set Legend Label
                    ((ParameterViewModel)parameterViewModel).LegendLabel = uidMemberParameter.Data.GetLegendLabel().Data;
                    ((ParameterViewModel)parameterViewModel).LegendHelp = uidMemberParameter.Data.GetLegendHelp().Data;

                    ((ParameterViewModel)parameterViewModel).MemberDescription = uidMemberParameter.Data.GetMemberDescription().Data;

                    ((ParameterViewModel)parameterViewModel).MemberHelp = uidMemberParameter.Data.GetMemberHelp().Data;

                    ((ParameterViewModel)parameterViewModel).SourceParamVisibility = true;

                    // After being added, each parameter gets this source as its error callback, so
                    // its errors reach this view model.
                    paramDataCollection.Add((IParameterViewModel)parameterViewModel);
                    ((IItemErrorCallback)parameterViewModel).SetErrorNotificationCallback(this);
                }
            }

            Parameters = paramDataCollection;

            return Task.CompletedTask;
        }

        /// <summary>
        /// This method parses the action list to convert each member of an action list to UI acceptable format. 
        /// </summary>
        /// <param name="action">Result list of the action objects present in the UI Source.</param>
        /// <param name="type">"action" will be any of the type members  -> InitActionList, RefreshActionList, ExitActionList</param>
        /// <returns></returns>
        private List<IUidAction> GetActionFromListData(ResultList<IUidAction> action, string type)
        {
            // Items whose fetch failed are logged at Information level and skipped. For example, a
            // list of three actions where the second failed gives a list of two, and a failed list
            // gives an empty one.
            List<IUidAction> uidActionList = new List<IUidAction>();

            if (action.Status.IsSuccessful)
            {
                foreach (var act in action.ItemsList)
                {
                    if (act.Status.IsSuccessful)
                    {
                        uidActionList.Add(act.Data);
                    }
                    else
                    {
                        string statusString = String.Format($"Unable to fetch action - [{type}] for ");
                        Logger.Log(new LogEntry(statusString, TraceEventType.Information));
                    }
                }
            }
            else
            {
                string statusString = String.Format($"Unable to fetch list of actions - [{type}]");
                Logger.Log(new LogEntry(statusString, TraceEventType.Information));
            }

            return uidActionList;
        }
        #endregion

        #region Public Methods
        public bool IsData()
        {
            // Returns true for the eleven data line types listed below; any other LineTypeEnum
            // value returns false.
            switch (LineType)
            {
                case LineTypeEnum.DataLine:
                case LineTypeEnum.DataXY:
                case LineTypeEnum.DataLog:
                case LineTypeEnum.DataXYLog:
                case LineTypeEnum.DataHistogram:
                case LineTypeEnum.DataHistogramLog:
                case LineTypeEnum.DataArray:
                case LineTypeEnum.DataSpectrum:
                case LineTypeEnum.DataList:
                case LineTypeEnum.DataArrayLog:
                case LineTypeEnum.DataSpectrumLog:
                    return true;
                default:
                    return false;
            }
        }

        public void UpdateParameters(List<SingleResult<IUidMemberParameter>> paramList)
        {
            // Only prunes parameters: it removes current parameters that the incoming list no
            // longer names and never adds any.
            if (paramList == null)
            {
                return;
            }

            // Nothing is removed unless the incoming list is shorter than the current parameter
            // list.
            if (paramList.Count >= this.Parameters.Count)
            {
                return;
            }

            // Entries count only when both their Label and Value attributes were fetched; a label
            // whose value fetch failed is left out.
            var parameterValues = new List<KeyValuePair<string, object>>();
            paramList.ForEach(param =>
            {
                var labelResult = param.Data.GetAttribute("Label");
                if (labelResult.Status.IsSuccessful)
                {
                    string labelText = labelResult.Data.ToString();
                    var valueResult = param.Data.GetAttribute("Value");
                    if (valueResult.Status.IsSuccessful)
                    {
                        parameterValues.Add(new KeyValuePair<string, object>(labelText, valueResult.Data));
                    }
                }
            });

            if (!parameterValues.Any())
            {
                return;
            }

            // Iterates a ToList copy so parameters can be removed while looping. Labels are
            // compared with ordinal string.Equals. For example, current labels A, B, C and
            // incoming labels A, C remove and dispose B.
            foreach (var parameter in this.Parameters.ToList().Where(p => !parameterValues.Any(v => string.Equals(v.Key, p.Label))))
            {
                if (parameter != null && this.Parameters != null)
                {
                    this.Parameters.Remove(parameter);
                    parameter.Dispose();
                }
            }
        }

        /// <summary>
        /// Used to invoke init actions present on current source.
        /// </summary>
        /// <returns>CCS status of the invoked actions</returns>

        public async Task<Status> InvokeInitActionsAsync(string chartLabel)
        {
            // Runs the init actions first, then sets the abort flag from the result; the field is
            // written directly, so no change notification is raised for it.
            Status initActionStatus = await OnInvokeActionAsync(this.initActionsData, Resources.CommonStrings.InitAction, chartLabel);

            isInitAborted = !initActionStatus.IsSuccessful;

            if (Parameters != null)
            {
                foreach (var paramVm in Parameters)
                {
                    // A failed init hides every parameter of the source; a successful one shows
                    // them again.
                    paramVm.SourceParamVisibility = !isInitAborted;
                }
            }

            return initActionStatus;
        }

        /// <summary>
        /// Used to invoke refresh actions present on current source
        /// </summary>
        /// <returns>CCS status of the invoked actions</returns>

        public async Task<Status> InvokeRefreshActionsAsync(string chartLabel)
        {
            // When init failed, refresh actions are not run and an unsuccessful status is returned
            // at once.
            if (isInitAborted)
            {
                return new Status(null, StatusType.Success, false);
            }

            var status = await OnInvokeActionAsync(this.refreshActionsData, Resources.CommonStrings.RefreshAction, chartLabel);
            isRefreshAborted = !status.IsSuccessful;

            if (Parameters != null)
            {
                foreach (var paramVm in Parameters)
                {
                    paramVm.SourceParamVisibility = !isRefreshAborted;
                }
            }

            // The returned status always has type Success and carries the result of the actions as
            // its third argument.
            return new Status(null, StatusType.Success, status.IsSuccessful);
        }

        /// <summary>
        /// Used to invoke exit actions present on current source.
        /// </summary>
        /// <returns>CCS status of the invoked actions</returns>
        public async Task<Status> InvokeExitActionsAsync(string chartLabel)
        {
            // After a failed init the exit actions are not run, but the list is still emptied and
            // a successful status returned.
            if (isInitAborted)
            {
                this.exitActionsData = Enumerable.Empty<IUidAction>();
                return new Status(null, StatusType.Success, true);
            }

            Status exitStatus = await OnInvokeActionAsync(this.exitActionsData, Resources.CommonStrings.ExitAction, chartLabel);
            // The exit list is emptied after one run, so a later call runs no exit actions.
            this.exitActionsData = Enumerable.Empty<IUidAction>();
            return exitStatus;
        }

        /// <summary>
        /// Offline views are marked Ready at once without contacting any parameter.
        /// </summary>
        public virtual async Task<Status> InitiateSubscriptionAsync()
        {
            bool isSubscriptionRequired = false;

            lock (updateLockObj)
            {
                // An offline view goes straight to Ready with no subscriptions. Only an
                // Uninitialized item moves to Subscribing; any other state leaves
                // isSubscriptionRequired false, and nothing happens.
                if (View == ViewDataSource.Offline)
                {
                    State = ItemState.Ready;
                }
                else if (State == ItemState.Uninitialized)
                {
                    State = ItemState.Subscribing;
                    isSubscriptionRequired = true;
                }
            }

            if (isSubscriptionRequired)
            {
                if (Parameters != null && Parameters.ToList().Count > 0)
                {
                    foreach (var param in Parameters.ToList())
                    {
                        if (param == null)
                        {
                            continue;
                        }

                        // Status is overwritten by each parameter's result, so it holds the status
                        // of the last parameter subscribed.
                        Status = await ((ISubscribable)param).InitiateSubscriptionAsync();

                        // Any parameter whose value reports an inactive subscription puts this
                        // source into the ErrorSubscribing error state; the loop still goes on
                        // with the remaining parameters.
                        if (!((IAttributeStatus)param.Value).IsSubscriptionActive)
                        {
                            SetErrorState(ErrorState.ErrorSubscribing, true);
                        }
                    }
                }

                if (VerticalAxis != null)
                {
                    await ((ISubscribable)VerticalAxis).InitiateSubscriptionAsync();
                }

                // The move to Ready is taken under the lock again because the subscriptions above
                // ran outside it.
                lock (updateLockObj)
                {
                    State = ItemState.Ready;
                }
            }

            // Returns the same Information status in every path, whatever the subscriptions
            // produced.
            return new Status(null, StatusType.Information, true);
        }

        private async Task<Status> OnInvokeActionAsync(IEnumerable<IUidAction> uidActions, string actionType, string chartLabel)
        {

           // ConfigureAwait(false) lets the rest of this method run on a thread-pool thread
           // instead of the caller's context.
           Status actionStatus = await InvokeActionsAsync(uidActions, actionType, chartLabel).ConfigureAwait(false);
           UpdateParameters(null);
           return actionStatus;
        }

        /// <summary>
        /// Builds the display name of an action from the source label, or the chart label
        /// when the source has no label.
        /// </summary>
        private string GetActionDisplayName(IUidAction action, string actionType, string chartLabel)
        {
            // A null action yields an empty string.
            if (action == null)
            {
                return string.Empty;
            }

            // For example, actionType "Init" with Label "Pump" gives "Pump - Init"; with no label
            // and chartLabel "Chart1" it gives "Chart1 - Init"; with neither it gives just "Init".
            string suffix = " - " + actionType;

            if (!string.IsNullOrEmpty(Label))
            {
                return Label + suffix;
            }

            if (string.IsNullOrEmpty(chartLabel))
            {
                return actionType;
            }

            return chartLabel + suffix;
        }

        private bool UnsubscribeParameter(KeyValuePair<string, object> parameter)
        {
            // True when the parameter's key matches no current parameter label.
            return !Parameters.ToList().Select(p => p.Label).Contains(parameter.Key);
        }

        protected override void Dispose(bool disposing)
        {
            if (isDisposed)
            {
                return;
            }

            if (disposing)
            {
                // The cleanup runs on a thread-pool task that is not awaited, so isDisposed and
                // base.Dispose are done before or while it runs.
                Task.Run(async () =>
                {
                    await UnsubscribeAsync();

                    if (Parameters != null)
                    {
                        // Always removes the first item, and the finally block disposes it even
                        // when Remove throws, so each parameter is disposed.
                        while (Parameters.Count > 0)
                        {
                            IParameterViewModel param = Parameters[0];

                            try
                            {
                                Parameters.Remove(param);
                            }
                            catch (Exception)
                            {
                            }
                            finally
                            {
                                param?.Dispose();
                            }
                        }
                    }

                    // Disposes the axis of each limit before clearing the collection and dropping
                    // the field.
                    foreach (var item in Limits.ToList())
                    {
                        item.VerticalAxis?.Dispose();
                    }

                    Limits.Clear();
                    limits = null;

                    VerticalAxis?.Dispose();

                }).ConfigureAwait(false);
            }

            isDisposed = true;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Compares two plot objects.
        /// </summary>
        /// <param name="other">Object that needs to be compared</param>
        /// <returns>True, if the sources are considered equal. false, otherwise</returns>
        public bool Equals(SourceViewModel other)
        {
            if (other == null)
                return false;

            // Two sources where either has no vertical axis never compare equal, even when they
            // are the same object.
            if ((object)VerticalAxis == null || (object)other.VerticalAxis == null)
                return false;

            // Names compare by value when both are non-null; otherwise they match only when both
            // are null.
            bool isNameEqual = Name != null && other.Name != null
                ? Name.Equals(other.Name)
                : (object)Name == (object)other.Name;

            if (!isNameEqual)
                return false;

            // Once both labels are non-null, their equality decides the result and the later
            // fields are not compared.
            if (isNameEqual && Label != null && other.Label != null)
                return Label.Equals(other.Label);

            // Each of these checks looks at the field just before it by reference and, when both
            // values of its own field are non-null, returns their equality alone.
            if ((object)Label == (object)other.Label && Help != null && other.Help != null)
                return Help.Equals(other.Help);

            if ((object)Help == (object)other.Help && MemberDescription != null && other.MemberDescription != null)
                return MemberDescription.Equals(other.MemberDescription);

            if ((object)MemberDescription == (object)other.MemberDescription && MemberHelp != null && other.MemberHelp != null)
                return MemberHelp.Equals(other.MemberHelp);

            if ((object)MemberHelp != (object)other.MemberHelp)
                return false;

            // The value fields below are compared only when none of the text checks above already
            // returned.
            if (!Validity.Equals(other.Validity))
                return false;

            if (!Emphasis.Equals(other.Emphasis))
                return false;

            if (!LineType.Equals(other.LineType))
                return false;

            if (!LineColor.Equals(other.LineColor))
                return false;

            return Visibility.Equals(other.Visibility);
        }
        #endregion


        #region Overrides
        public override int GetHashCode()
        {
            // Returns the identity-based hash, which does not depend on any field.
            return RuntimeHelpers.GetHashCode(this); ;
        }
        public override bool Equals(object obj)
        {
            SourceViewModel other;
            if ((other = (obj as SourceViewModel)) != null)
            {   
                return Equals(other);
            }

            return false;
        }

        /// <summary>
        /// Same reference, including both null, is equal; exactly one null is unequal; otherwise
        /// Equals(SourceViewModel) decides.
        /// </summary>
        public static bool operator ==(SourceViewModel sourceVm1, SourceViewModel sourceVm2)
        {
            if (ReferenceEquals(sourceVm1, sourceVm2))
            {
                return true;
            }

            if (((object)sourceVm1 == null) || ((object)sourceVm2 == null))
            {
                return false;
            }

            return sourceVm1.Equals(sourceVm2);
        }

        /// <summary>
        /// Mirrors operator == with the results inverted.
        /// </summary>
        public static bool operator !=(SourceViewModel sourceVm1, SourceViewModel sourceVm2)
        {
            if (ReferenceEquals(sourceVm1, sourceVm2))
            {
                return false;
            }

            if (((object)sourceVm1 == null) || ((object)sourceVm2 == null))
            {
                return true;
            }

            return !sourceVm1.Equals(sourceVm2);
        }

        public async Task<Status> InitializeDataAsync()
        {
            var retStatus = await InitiateSubscriptionAsync();
            // The shown InitiateSubscriptionAsync never returns null, but the method is virtual
            // and an override may.
            if (retStatus != null)
            {   
                // Only with the RefreshChartOnInitData behavior flag are parameter values and axis
                // limit data refreshed after subscribing.
                if (RendererBehavior.RefreshChartOnInitData)
                {
                    UpdateParameters(null);
                    await UpdateSourceParameters();
                    VerticalAxis?.UpdateLimitData();
                }
            }
            return retStatus;
        }

        public Task<Status> UnsubscribeAsync()
        {
            // The state changes to Updating only when the current state is a key of
            // UnsubScription; otherwise it is left as is and an unsuccessful status is returned.
            if (UnsubScription.ContainsKey(State))
            {
                State = ItemState.Updating;
                Status = new Status(null, StatusType.Success, true);
                // Both branches return already completed tasks.
                return Task.FromResult(new Status(null, StatusType.Success, true));
            }
            else
            {
                return Task.FromResult(new Status(null, StatusType.Success, false));
            }
        }
        #endregion

        public void UpdateState(ActionId actionId, ActionStateEnum actionState, ActionTypeEnum actionType, object clientState)
        {
        }

        #region Event Handling

        /// <summary>
        /// Contains no await, so it runs synchronously and returns a completed task.
        /// </summary>
        public async Task UpdateSourceParameters()
        {
            if (Parameters != null)
            {
                // Iterates a ToList copy so changes to Parameters while updating do not break the
                // loop.
                foreach (var param in Parameters.ToList())
                {
                    param.UpdateSourceValue();
                }
            }
        }
        #endregion
    }
}
