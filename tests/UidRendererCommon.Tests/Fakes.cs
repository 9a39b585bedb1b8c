/*
 * Test doubles for the renderer's common view models. They include a parameter node whose value
 * lives in its Attributes table and whose writes can be made to fail, device actions, and an
 * action service that completes every request on a pool thread. There is also a parameter view
 * model exposing protected base members, a chart source with do-nothing lifecycle steps, an empty
 * limits resolver and an error callback that keeps the last report. Tests configure the shared
 * state through public lists and settable properties before the code under test runs, and read it
 * afterwards.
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
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Events;
using Velledex.Utilities.Common.Interfaces;

namespace UidRendererCommon.Tests
{
    /// <summary>A parameter node: its value is written through SetValue, whose answer the test sets.</summary>
    internal sealed class FakeParameterNode : FakeNode, IParameterBase
    {
        /// <summary>
        /// The reference identifier is the browse name itself, and the label is stored as given.
        /// </summary>
        public FakeParameterNode(string browseName, string label) : base(browseName)
        {
            Attributes["Label"] = label;
            Attributes["ReferenceIdentifier"] = browseName;
        }

        /// <summary>The status the writes fail with (null: the writes succeed).</summary>
        public Status WriteFailure { get; set; }

        /// <summary>
        /// Every value passed to SetValue, in call order, including those whose write fails.
        /// </summary>
        public List<object> WrittenValues { get; } = new List<object>();

        /// <summary>
        /// Each action here becomes one single result in the list GetPreEditActionList builds; the
        /// list is rebuilt on every call, so later additions show up in later calls.
        /// </summary>
        public List<IAction> PreEditActions { get; } = new List<IAction>();

        public List<IAction> PostEditActions { get; } = new List<IAction>();

        public SingleResult<object> GetValue() => GetValue(0);

        /// <summary>
        /// maxAge is ignored. The result is the last value stored under "Value", or 0 when none has
        /// been stored yet. SetValue locks the same Attributes object, so a read and a write there
        /// do not interleave.
        /// </summary>
        public SingleResult<object> GetValue(int maxAge)
        {
            lock (Attributes)
            {
                return new SingleResult<object>(Attributes.TryGetValue("Value", out var v) ? v : 0);
            }
        }

        public SingleResult<string> SetValue(object value)
        {
            lock (Attributes)
            {
                WrittenValues.Add(value);
                // A failed write still records the value but leaves the stored value unchanged,
                // and returns a Bad result carrying WriteFailure as its failure status.
                if (WriteFailure != null)
                {
                    var result = new SingleResult<string>(null, CommonStatus.Bad);
                    result.SetStatusFailure(WriteFailure, CommonStatus.Bad);
                    return result;
                }

                // On success the written value becomes what GetValue returns next.
                Attributes["Value"] = value;
                return new SingleResult<string>("written");
            }
        }

        public ResultList<IWriteAsOneParameter> GetAllWriteAsOneParameters() => new ResultList<IWriteAsOneParameter>();

        public ResultList<IAction> GetPreEditActionList() => ToResultList(PreEditActions);

        public ResultList<IAction> GetPostEditActionList() => ToResultList(PostEditActions);

        public ResultList<IAction> GetRefreshActionList() => ToResultList(new List<IAction>());

        /// <summary>
        /// Wraps each action in its own single result, keeping list order; an empty input gives an
        /// empty list.
        /// </summary>
        private static ResultList<IAction> ToResultList(IEnumerable<IAction> actions)
        {
            var list = new ResultList<IAction>();
            foreach (var action in actions)
            {
                list.AddSingleResult(new SingleResult<IAction>(action));
            }

            return list;
        }
    }

    /// <summary>A device action (a method) of a parameter.</summary>
    internal sealed class FakeAction : FakeNode, IAction
    {
        public FakeAction(string name) : base(name)
        {
        }

        /// <summary>
        /// Direct invoke and abort throw, so actions in these tests run only through
        /// FakeActionService.
        /// </summary>
        public SingleResult<ActionId> InvokeAction(IActionRequestCallback actionRequestCallback, object hostState) => throw new NotSupportedException();

        public SingleResult<string> AbortAction(ActionId actionId) => throw new NotSupportedException();
    }

    /// <summary>The host's action service: records what it is asked to run and answers with the status the test sets.</summary>
    internal sealed class FakeActionService : IActionNotificationService
    {
        public List<ClientInvokeActionSpecifier> Invoked { get; } = new List<ClientInvokeActionSpecifier>();

        public bool Succeeds { get; set; } = true;

        /// <summary>
        /// Records the request under a lock because callers may be on several threads. It then runs
        /// the callback on a pool task with an already completed result, so the callback does not
        /// run on the caller's stack.
        /// </summary>
        public IAsyncResult BeginInvokeActions(ClientInvokeActionSpecifier clientInvokeActionSpecifier, AsyncCallback callback, object state)
        {
            lock (Invoked)
            {
                Invoked.Add(clientInvokeActionSpecifier);
            }

            var result = new CompletedResult(state);
            Task.Run(() => callback?.Invoke(result));
            return result;
        }

        /// <summary>
        /// The status depends only on Succeeds at the time End is called, not at Begin; the
        /// asyncResult is not inspected.
        /// </summary>
        public Status EndInvokeActions(IAsyncResult asyncResult) => new Status(null, Succeeds ? StatusType.Success : StatusType.Failure, Succeeds);

        /// <summary>
        /// Complete from the start: the wait handle is created signalled and IsCompleted is true.
        /// CompletedSynchronously is false because the callback runs on another thread.
        /// </summary>
        private sealed class CompletedResult : IAsyncResult
        {
            public CompletedResult(object state)
            {
                AsyncState = state;
            }

            public object AsyncState { get; }

            public WaitHandle AsyncWaitHandle { get; } = new ManualResetEvent(true);

            public bool CompletedSynchronously => false;

            public bool IsCompleted => true;
        }
    }

    /// <summary>A parameter view model of the renderer's common base, as the data-type view models derive it.</summary>
    internal sealed class TestParameterViewModel : ParameterViewModel
    {
        /// <summary>
        /// Only the node, action service, logger and event aggregator are supplied; the base gets
        /// null for its other three collaborators and false for both flags.
        /// </summary>
        public TestParameterViewModel(FakeParameterNode node, IActionNotificationService actions, ILogger logger, IEventAggregator eventAggregator)
            : base(null, actions, null, node, false, logger, eventAggregator, false)
        {
        }

        /// <summary>
        /// Exposes the base's ConvertToMask; underlyingFormat starts empty and comes back as the
        /// base sets it through the ref parameter.
        /// </summary>
        public string Mask(string displayFormat, out string underlyingFormat)
        {
            underlyingFormat = string.Empty;
            return ConvertToMask(displayFormat, ref underlyingFormat);
        }

        /// <summary>Takes the value as if it had been read from the device.</summary>
        public void TakeDeviceValue(object value)
        {
            ((FakeParameterNode)UidNode).Attributes["Value"] = value;
            ((ValueAttributeViewModel)Value).Publish(new PublishResult(new SystemId(BrowseName), new Status(null, StatusType.Success, true), "Value", value, null, null));
        }
    }

    /// <summary>A chart source holding parameters.</summary>
    internal sealed class FakeSource : ISourceViewModel
    {
        /// <summary>
        /// Adds the parameters in argument order. IsDataSource is fixed here, and IsData returns
        /// it.
        /// </summary>
        public FakeSource(bool isData, params IParameterViewModel[] parameters)
        {
            IsDataSource = isData;
            Parameters = new ParameterListViewModel();
            foreach (var parameter in parameters)
            {
                Parameters.Add(parameter);
            }
        }

        public bool IsDataSource { get; }

        public string Label { get; set; }

        public string Help { get; set; }

        public string MemberDescription { get; set; }

        public string MemberHelp { get; set; }

        public string Name { get; set; }

        public LineTypeEnum LineType { get; set; }

        /// <summary>
        /// A source is valid and visible unless a test says otherwise.
        /// </summary>
        public bool Validity { get; set; } = true;

        public bool Visibility { get; set; } = true;

        public bool Emphasis { get; set; }

        public uint LineColor { get; set; }

        public ScalingEnum CurrentScaling { get; set; }

        public ObservableCollection<ILimitViewModel> Limits { get; set; }

        public ParameterListViewModel Parameters { get; set; }

        public IAxisViewModel VerticalAxis { get; set; }

        public IEnumerable<IUidAction> InitActionListData => Enumerable.Empty<IUidAction>();

        public IEnumerable<IUidAction> RefreshActionListData => Enumerable.Empty<IUidAction>();

        public IEnumerable<IUidAction> ExitActionListData => Enumerable.Empty<IUidAction>();

        public bool IsInitAborted { get; set; }

        public bool IsRefreshAborted { get; set; }

        /// <summary>
        /// Always reports no error, and SetErrorState does nothing; only the error callback is
        /// kept, for tests to read.
        /// </summary>
        public ErrorState ErrorState => ErrorState.NoError;

        public IList<string> UniqueError => new List<string>();

        public IItemErrorCallback ErrorCallback { get; private set; }

        public bool IsData() => IsDataSource;

        public void UpdateParameters(List<SingleResult<IUidMemberParameter>> paramList)
        {
        }

        /// <summary>
        /// Every lifecycle step completes at once, and the ones that return a status report
        /// success.
        /// </summary>
        public Task UpdateSourceParameters() => Task.CompletedTask;

        public Task<Status> InitializeDataAsync() => Task.FromResult(new Status(null, StatusType.Success, true));

        public Task<Status> InitiateSubscriptionAsync() => Task.FromResult(new Status(null, StatusType.Success, true));

        public Task<Status> UnsubscribeAsync() => Task.FromResult(new Status(null, StatusType.Success, true));

        public string GetErrorMessage(ErrorState errorState) => string.Empty;

        public void SetErrorState(ErrorState errorState, bool willNotify = true)
        {
        }

        public void SetErrorNotificationCallback(IItemErrorCallback cb) => ErrorCallback = cb;

        public void OnErrorNotify<T>(IEnumerable<ErrorState> errorStates, T itemViewModel)
        {
        }

        public void Dispose()
        {
        }
    }

    /// <summary>Limits from the limit sources: none here.</summary>
    internal sealed class NoLimits : ILimitsResolver
    {
        /// <summary>
        /// No limits for any source or id.
        /// </summary>
        public IEnumerable<ILimitViewModel> GetLimits(object source, object sid) => Enumerable.Empty<ILimitViewModel>();

        public void MinMaxValueUpdateNotify(object parameters = null)
        {
        }
    }

    /// <summary>
    /// A node with nothing beyond the IUidBase type; ContainerLoadTests expect a container built on
    /// it to end its load in ErrorLoading.
    /// </summary>
    internal sealed class FakeChartNode : IUidBase
    {
    }

    /// <summary>A parent item: keeps the error states a child last reported to it.</summary>
    internal sealed class ReportedErrors : IItemErrorCallback
    {
        /// <summary>
        /// Replaced rather than appended to by each notification, and null until the first one.
        /// </summary>
        public List<ErrorState> Last { get; private set; }

        public IItemErrorCallback ErrorCallback => null;

        public void SetErrorState(ErrorState errorState, bool willNotify = true)
        {
        }

        public void SetErrorNotificationCallback(IItemErrorCallback cb)
        {
        }

        /// <summary>
        /// Copies the states into a new list, so later changes to the sender's collection do not
        /// alter what was recorded.
        /// </summary>
        public void OnErrorNotify<T>(IEnumerable<ErrorState> errorStates, T itemViewModel) => Last = errorStates.ToList();
    }
}
