/*
 * Test doubles stand in for the device client's interfaces: parameter, method and view nodes that
 * keep their attributes in the Attributes dictionary they inherit, and layouts for menus, pages
 * and groups whose content is the layout itself. FakeDeviceTypeInfo answers with fixed defaults,
 * and FakeHostServices records the action runs it is asked for and completes them on the thread
 * pool. Operations the tests never expect to reach throw NotSupportedException, so any stray call
 * fails the test rather than returning a made-up answer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Events;
using Velledex.Utilities.Common.Interfaces;

namespace UidRendererImplementations.Tests
{
    /// <summary>
    /// Test double of a device parameter (006's IUidParameter): its variable type and attributes
    /// as the client gives them; SetValue records the written value and takes it.
    /// </summary>
    internal sealed class FakeParameterNode : FakeNode, IUidParameter, IParameter
    {
        /// <summary>
        /// The relative path is the browse name.
        /// </summary>
        public string RelativePathFromParameterSet => BrowseName;

        /// <summary>
        /// Seeds Label, ReferenceIdentifier (set to the browse name) and VariableType; the
        /// bootstrapper tests rely on the variable type to pick each view model.
        /// </summary>
        public FakeParameterNode(string browseName, string label, VariableTypeEnum variableType) : base(browseName)
        {
            Attributes["Label"] = label;
            Attributes["ReferenceIdentifier"] = browseName;
            Attributes["VariableType"] = variableType;
        }

        /// <summary>
        /// Every value given to SetValue, in call order, repeats included.
        /// </summary>
        public List<object> WrittenValues { get; } = new List<object>();

        public SingleResult<object> GetValue() => GetValue(0);

        /// <summary>
        /// maxAge is ignored; the method returns the last stored value, or null until a value has
        /// been set.
        /// </summary>
        public SingleResult<object> GetValue(int maxAge)
        {
            // Takes the same lock as SetValue, so a read sees the stored value either wholly
            // before or wholly after a write.
            lock (Attributes)
            {
                return new SingleResult<object>(Attributes.TryGetValue("Value", out var v) ? v : null);
            }
        }

        /// <summary>
        /// Never refuses a write: it records the value, stores it as the current value, and returns
        /// "written".
        /// </summary>
        public SingleResult<string> SetValue(object value)
        {
            lock (Attributes)
            {
                WrittenValues.Add(value);
                Attributes["Value"] = value;
                return new SingleResult<string>("written");
            }
        }

        /// <summary>
        /// These parameters have no write-as-one partners and no pre-edit, post-edit or refresh
        /// actions.
        /// </summary>
        public ResultList<IWriteAsOneParameter> GetAllWriteAsOneParameters() => new ResultList<IWriteAsOneParameter>();

        public ResultList<IAction> GetPreEditActionList() => new ResultList<IAction>();

        public ResultList<IAction> GetPostEditActionList() => new ResultList<IAction>();

        public ResultList<IAction> GetRefreshActionList() => new ResultList<IAction>();

        /// <summary>
        /// Label, value and units are all shown.
        /// </summary>
        public SingleResult<bool> GetDisplayLabel() => new SingleResult<bool>(true);

        public SingleResult<bool> GetDisplayValue() => new SingleResult<bool>(true);

        public SingleResult<bool> GetDisplayUnits() => new SingleResult<bool>(true);

        /// <summary>
        /// Unboxes the value the constructor always stores, so this cast has a value to read.
        /// </summary>
        public SingleResult<VariableTypeEnum> GetVariableType() => new SingleResult<VariableTypeEnum>((VariableTypeEnum)Attributes["VariableType"]);
    }

    /// <summary>Test double of a device method (a method button of a menu).</summary>
    internal sealed class FakeMethod : FakeNode, IUidAction
    {
        /// <summary>
        /// Label, Help and Visibility are the attributes a method button reads; its Help and
        /// Visibility are the two subscriptions the tracking test counts.
        /// </summary>
        public FakeMethod(string name) : base(name)
        {
            Attributes["Label"] = name;
            Attributes["Help"] = "Runs " + name;
            Attributes["Visibility"] = true;
        }

        /// <summary>
        /// Calling the method directly throws, so the method-button test passes only if the run
        /// goes through the host.
        /// </summary>
        public SingleResult<ActionId> InvokeAction(IActionRequestCallback actionRequestCallback, object hostState) => throw new NotSupportedException();

        public SingleResult<string> AbortAction(ActionId actionId) => throw new NotSupportedException();
    }

    /// <summary>
    /// Test double of a menu, page or group of a UID: its label and the items of its content (the
    /// layout is its own content).
    /// </summary>
    internal abstract class FakeLayout : IUidLayoutSummary, IUidLayoutContent
    {
        /// <summary>
        /// The items are kept in the order given and returned by GetItems in that same order.
        /// </summary>
        private readonly IUidBase[] items;

        protected FakeLayout(string label, params IUidBase[] items)
        {
            Label = label;
            this.items = items;
        }

        public string Label { get; }

        public IModelContext ModelContext => null;

        /// <summary>
        /// The layout is its own content, so the caller reads items and label from the same object.
        /// </summary>
        public SingleResult<IUidLayoutContent> GetContent() => new SingleResult<IUidLayoutContent>(this);

        /// <summary>
        /// Each item is wrapped in its own result; an empty params list gives an empty list.
        /// </summary>
        public ResultList<IUidBase> GetItems()
        {
            var list = new ResultList<IUidBase>();
            foreach (var item in items)
            {
                list.AddSingleResult(new SingleResult<IUidBase>(item));
            }

            return list;
        }

        public SingleResult<string> GetLabel() => new SingleResult<string>(Label);

        public SingleResult<string> GetHelp() => new SingleResult<string>(string.Empty);

        public SingleResult<bool> GetValidity() => new SingleResult<bool>(true);

        public SingleResult<bool> GetReview() => new SingleResult<bool>(false);

        public SingleResult<bool> GetVisibility() => new SingleResult<bool>(true);

        /// <summary>
        /// Browse path and bookmark are both built from the label alone, so two layouts with the
        /// same label share them.
        /// </summary>
        public SingleResult<string> GetBrowsePath() => new SingleResult<string>("/Device/" + Label);

        public SingleResult<string> GetBookmark() => new SingleResult<string>(Label);

        /// <summary>
        /// No node id.
        /// </summary>
        public NodeId GetNodeId() => null;

        public ResultList<IUidAction> GetPreEditActionList() => new ResultList<IUidAction>();

        public ResultList<IUidAction> GetPostEditActionList() => new ResultList<IUidAction>();

        public ResultList<IUidAction> GetPreReadActionList() => new ResultList<IUidAction>();

        public ResultList<IUidAction> GetPostReadActionList() => new ResultList<IUidAction>();

        public ResultList<IUidAction> GetPreWriteActionList() => new ResultList<IUidAction>();

        public ResultList<IUidAction> GetPostWriteActionList() => new ResultList<IUidAction>();

        /// <summary>
        /// The callback is never called, so a layout's content never changes after it is read; the
        /// subscription id is "content-" followed by the label.
        /// </summary>
        public SingleResult<SubscriptionId> SubscribeToContent(IPublishing<PublishContentResult, SubscribeToModelGoneResult> callback, object state)
            => new SingleResult<SubscriptionId>(new SubscriptionId("content-" + Label, new SystemId(Label)));

        /// <summary>
        /// Echoes the subscription id as its result.
        /// </summary>
        public SingleResult<string> Unsubscribe(SubscriptionId subscriptionId) => new SingleResult<string>(subscriptionId.SubId);
    }

    /// <summary>
    /// Differs from the other layouts only by the interface it implements.
    /// </summary>
    internal sealed class FakeMenu : FakeLayout, IUidMenu
    {
        public FakeMenu(string label, params IUidBase[] items) : base(label, items)
        {
        }
    }

    /// <summary>
    /// A page: the same layout behaviour under the page interface.
    /// </summary>
    internal sealed class FakePage : FakeLayout, IUidPage
    {
        public FakePage(string label, params IUidBase[] items) : base(label, items)
        {
        }
    }

    /// <summary>
    /// A group: the same layout behaviour under the group interface.
    /// </summary>
    internal sealed class FakeGroup : FakeLayout, IUidGroup
    {
        public FakeGroup(string label, params IUidBase[] items) : base(label, items)
        {
        }
    }

    /// <summary>Test double of a device view (006's IView): its critical parameters; nothing else is asked of it.</summary>
    internal sealed class FakeView : FakeNode, IView
    {
        /// <summary>
        /// The critical parameters in constructor order.
        /// </summary>
        private readonly IParameter[] criticalParameters;

        public FakeView(string name, params IParameter[] criticalParameters) : base(name)
        {
            this.criticalParameters = criticalParameters;
        }

        /// <summary>
        /// A new SystemId built from the browse name on every read.
        /// </summary>
        public SystemId Id => new SystemId(BrowseName);

        /// <summary>
        /// Returns the critical parameters in constructor order; the critical-parameters test
        /// checks that order.
        /// </summary>
        public ResultList<IParameter> GetAllCriticalParameters()
        {
            var list = new ResultList<IParameter>();
            foreach (var parameter in criticalParameters)
            {
                list.AddSingleResult(new SingleResult<IParameter>(parameter));
            }

            return list;
        }

        /// <summary>
        /// Every other view query throws, so only critical parameters may be asked for.
        /// </summary>
        public ResultList<ITopLevelFunctionalGroup> GetTopLevelFunctionalGroups() => throw new NotSupportedException();

        public ResultList<IParameter> GetAllParameters() => throw new NotSupportedException();

        public ResultList<IParameter> GetParameters(IEnumerable<string> pathList) => throw new NotSupportedException();

        public SingleResult<IParameter> GetParameter(string path) => throw new NotSupportedException();

        public SingleResult<IParameter> GetParameterByRefId(IdedValueItemReferenceIdentifier referenceIdentifier) => throw new NotSupportedException();

        public ResultList<IBlock> GetBlocks() => throw new NotSupportedException();

        public ResultList<IParameter> GetModifiedVariableList() => throw new NotSupportedException();

        public SingleResult<SubscriptionId> SubscribeToModifiedVariableList(IPublishing<PublishModifiedVariableListResult, SubscribeToModelGoneResult> callback, object state) => throw new NotSupportedException();

        public SingleResult<IUidBase> GetModelFromBookmark(string bookmark) => throw new NotSupportedException();

        public ResultList<IAction> GetAllActions() => throw new NotSupportedException();

        public ResultList<IAction> GetActions(IEnumerable<string> pathList) => throw new NotSupportedException();

        public SingleResult<IAction> GetAction(string path) => throw new NotSupportedException();

        public SingleResult<IImage> GetDeviceIcon() => throw new NotSupportedException();

        public IAsyncResult BeginGetDeviceIcon(AsyncCallback callback, object state) => throw new NotSupportedException();

        public SingleResult<IImage> EndGetDeviceIcon(IAsyncResult ar) => throw new NotSupportedException();

        public SingleResult<IImage> GetResourceDeviceIcon() => throw new NotSupportedException();

        public ResultList<IUnitRelation> GetAllUnitRelations() => throw new NotSupportedException();

        public ResultList<IRefreshRelation> GetAllRefreshRelations() => throw new NotSupportedException();

        public ResultList<IDdTemplate> GetAllTemplates() => throw new NotSupportedException();

        public ResultList<IDdTemplate> GetTemplates(IEnumerable<string> nameList) => throw new NotSupportedException();

        public SingleResult<IDdTemplate> GetTemplate(string name) => throw new NotSupportedException();

        public SingleResult<string> ApplyDdTemplate(string name) => throw new NotSupportedException();
    }

    /// <summary>Test double of the host's per-device-type settings: the defaults.</summary>
    internal sealed class FakeDeviceTypeInfo : IDeviceTypeInfoProvider, IContainerDefaultLabelProvider, ITickMarksCountOverrideService
    {
        /// <summary>
        /// Every override returns null, false or default, so the renderer's own defaults apply.
        /// </summary>
        public string GetLabelOverride(DeviceMenu sNavigationRootMenu) => null;

        public DeviceMenu GetLandingZoneOverride() => default(DeviceMenu);

        public bool ShouldShowVerticalParameters() => false;

        public bool RowbreakAfterNonInlineImage() => false;

        public bool GetChartHeightOverride() => false;

        /// <summary>
        /// Five scale ticks, matching the five major tick marks below.
        /// </summary>
        public int GetNumScaleTicks() => 5;

        public MenuSourceType GetLayoutSourceOverride(DeviceMenu sLayoutMenu) => default(MenuSourceType);

        public string GetLayoutMenuSourceOverride(DeviceMenu sLayoutMenuSource) => null;

        public bool IsOptimizedEDDLDevice() => false;

        /// <summary>
        /// The label a container gets when it has none of its own.
        /// </summary>
        public string GetDefaultLabel() => "Untitled";

        public int GetMajorTickMarksCount() => 5;
    }

    /// <summary>
    /// Test double of the host (073's IHostServices): records the actions it is asked to run and
    /// answers with the outcome the test sets; it opens no windows.
    /// </summary>
    internal sealed class FakeHostServices : IHostServices, ICriticalParametersHostServices, IRendererErrorNotificationCallback
    {
        /// <summary>
        /// Action requests in arrival order, guarded by a lock on the list itself.
        /// </summary>
        private readonly List<ClientInvokeActionSpecifier> invoked = new List<ClientInvokeActionSpecifier>();

        /// <summary>
        /// Invoke, InvokeUip, the bulk-edit callback and the error callback do nothing, since no
        /// windows are opened.
        /// </summary>
        public void Invoke(IUid uid)
        {
        }

        public void Invoke(IUidBase uidBase)
        {
        }

        public void Invoke(IUidEditDisplay uidEditDisplay, bool isReadOnly)
        {
        }

        public IAsyncResult BeginInvokeWriteAsOneWindow(IWriteAsOneSpecifier writeAsOneSpecifier, AsyncCallback callback, object state) => throw new NotSupportedException();

        public Status EndInvokeWriteAsOneWindow(IAsyncResult asyncResult) => throw new NotSupportedException();

        public void InvokeUip(Guid uipId, string uipLabel)
        {
        }

        public void UpdateBulkEditParameterHostCallBack(IIsMarkedForTransferParameterHostCallback isMarkedForTransferParameterHostCallback)
        {
        }

        /// <summary>
        /// Marking a parameter for edit completes at once.
        /// </summary>
        public Task ParameterMarkedForEditCheckedAsync(IParameterViewModel parameter) => Task.CompletedTask;

        public Task ParameterMarkedForEditUncheckedAsync(IParameterViewModel parameter) => Task.CompletedTask;

        public void OnRendererError(IErrorNotification errorNotification)
        {
        }

        /// <summary>
        /// Read when EndInvokeActions is called, not when the run begins.
        /// </summary>
        public bool Succeeds { get; set; } = true;

        /// <summary>The actions asked for so far (read under the lock the host writes them under).</summary>
        public ClientInvokeActionSpecifier[] InvokedSoFar()
        {
            lock (invoked)
            {
                // Copies under the lock, so a caller can go through the snapshot while runs are
                // still being recorded.
                return invoked.ToArray();
            }
        }

        /// <summary>
        /// Records the request under the lock, then returns a result that is already complete.
        /// </summary>
        public IAsyncResult BeginInvokeActions(ClientInvokeActionSpecifier clientInvokeActionSpecifier, AsyncCallback callback, object state)
        {
            lock (invoked)
            {
                invoked.Add(clientInvokeActionSpecifier);
            }

            var result = new CompletedResult(state);
            // The callback runs on a thread-pool task, so it can fire before or after this method
            // returns.
            Task.Run(() => callback?.Invoke(result));
            return result;
        }

        /// <summary>
        /// The status comes from Succeeds at the time of this call, and the result argument is
        /// ignored.
        /// </summary>
        public Status EndInvokeActions(IAsyncResult asyncResult) => new Status(null, Succeeds ? StatusType.Success : StatusType.Failure, Succeeds);

        /// <summary>
        /// An always-completed result with a signalled wait handle.
        /// </summary>
        private sealed class CompletedResult : IAsyncResult
        {
            public CompletedResult(object state)
            {
                AsyncState = state;
            }

            public object AsyncState { get; }

            /// <summary>
            /// The event starts signalled, so a wait on it returns at once.
            /// </summary>
            public WaitHandle AsyncWaitHandle { get; } = new ManualResetEvent(true);

            /// <summary>
            /// The callback runs on another thread, so the result does not claim synchronous
            /// completion.
            /// </summary>
            public bool CompletedSynchronously => false;

            public bool IsCompleted => true;
        }
    }
}
