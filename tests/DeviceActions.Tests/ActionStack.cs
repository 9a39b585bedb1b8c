/*
 * Builds what a screen hands an action dialog. The host services carry a mocked device method
 * whose InvokeAction captures the dialog as the device's request callback and signals WaitInvoked.
 * Configuration stands in for the configuration side: each response callback the tests create
 * delivers its answer there, and the tests take the answers back out with Next. Every stack is new
 * per test, so the answers and the captured Device never leak between tests.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Moq;
using Xunit;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.Actions.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace DeviceActions.Tests
{
    /// <summary>
    /// What an action dialog is given by its screen (063/132): the host services
    /// (110's ActionHostServices), a device method to run (the client's IActionBase, which hands
    /// the dialog to the device as its request callback) and the configuration that takes the
    /// answers behind 131's response callbacks.
    /// </summary>
    internal sealed class ActionStack
    {
        /// <summary>
        /// Shared time limit for every blocking wait in these tests, so a missing event fails
        /// instead of hanging.
        /// </summary>
        public static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Set from inside the mocked InvokeAction, which can run on another thread than the test.
        /// </summary>
        private readonly ManualResetEventSlim invoked = new ManualResetEventSlim();

        public ActionStack()
        {
            Logger = Mock.Of<ILogger>();
            // Every request built from this information is reported as a Method action.
            Information = Mock.Of<IAdditionalActionInformation>(i => i.GetActionType() == ActionTypeEnum.Method);
            var method = new Mock<IActionBase>();
            // The callback stores the dialog as Device before it sets the event, so WaitInvoked
            // returning true guarantees Device is set.
            method.Setup(a => a.InvokeAction(It.IsAny<IActionRequestCallback>(), It.IsAny<object>()))
                .Callback<IActionRequestCallback, object>((callback, state) => { Device = callback; invoked.Set(); })
                .Returns(() => new SingleResult<ActionId>(ActionId));
            Method = method;
            // Property initializers run before the constructor body, so Renderers.Object is
            // already available when the host services are built.
            HostServices = new ActionHostServices("Master reset", Logger, new List<IActionBase> { method.Object },
                Renderers.Object, Mock.Of<IParameterViewModelFactory>(), Mock.Of<IHostServices>(),
                Mock.Of<IRendererBehavior>(), false);
        }

        public ILogger Logger { get; }

        /// <summary>The renderer (097's part) that draws a UID request.</summary>
        public Mock<IRendererBootstrapper> Renderers { get; } = new Mock<IRendererBootstrapper>();

        public IAdditionalActionInformation Information { get; }

        public Mock<IActionBase> Method { get; }

        public ActionHostServices HostServices { get; }

        public ActionId ActionId { get; } = new ActionId("method-1");

        /// <summary>The dialog as the device sees it once the method runs.</summary>
        public IActionRequestCallback Device { get; private set; }

        public Configuration Configuration { get; } = new Configuration();

        public Velledex.DeviceScreens.Common.Events.EventAggregator Events { get; } = new Velledex.DeviceScreens.Common.Events.EventAggregator();

        /// <summary>
        /// The tracker always reports that no scan is running, so invoking is never held back.
        /// </summary>
        public static IScanDeviceProgressTracker NoScan() => Mock.Of<IScanDeviceProgressTracker>(t => t.IsInProgress() == false);

        public bool WaitInvoked() => invoked.Wait(Wait);

        /// <summary>
        /// A new callback per request, all feeding the same Configuration, so Next sees the answers
        /// in the order they were sent.
        /// </summary>
        public ISimpleActionResponseCallback SimpleCallback() => new SimpleActionResponseCallback(Configuration, Logger);
    }

    /// <summary>
    /// The configuration's side of a running method: records each answer the device hands on.
    /// </summary>
    internal sealed class Configuration : ISimpleActionResponseConfigureCallback, ISelectionResponseConfigureCallback, IInputResponseConfigureCallback
    {
        public BlockingCollection<object> Answers { get; } = new BlockingCollection<object>();

        /// <summary>
        /// Blocks up to Wait for the oldest answer and fails the test if none arrives or if it is
        /// not of type T.
        /// </summary>
        public T Next<T>()
        {
            Assert.True(Answers.TryTake(out var answer, ActionStack.Wait), "no answer reached the configuration");
            return Assert.IsType<T>(answer);
        }

        public IAsyncResult BeginRespondAction(SimpleActionConfigureResponse actionResponse, AsyncCallback callback, object state) => Take(actionResponse, callback, state);

        public IAsyncResult BeginRespondAction(SelectionConfigureResponse actionResponse, AsyncCallback callback, object state) => Take(actionResponse, callback, state);

        public IAsyncResult BeginRespondAction(InputConfigureResponse actionResponse, AsyncCallback callback, object state) => Take(actionResponse, callback, state);

        /// <summary>
        /// Every end reports success, whatever the IAsyncResult.
        /// </summary>
        public Status EndRespondAction(IAsyncResult ar) => new Status(null, StatusType.Success, true);

        /// <summary>
        /// The answer is queued before the callback runs, so anything the callback triggers can
        /// already see it in Answers.
        /// </summary>
        private IAsyncResult Take(object answer, AsyncCallback callback, object state)
        {
            Answers.Add(answer);
            var result = new Done(state);
            // The caller's callback is invoked synchronously on this thread with the finished
            // result.
            callback?.Invoke(result);
            return result;
        }

        /// <summary>
        /// An IAsyncResult that is finished at creation: the wait handle starts signalled and both
        /// completion flags are true.
        /// </summary>
        private sealed class Done : IAsyncResult
        {
            public Done(object state) => AsyncState = state;

            public object AsyncState { get; }

            public WaitHandle AsyncWaitHandle { get; } = new ManualResetEvent(true);

            public bool CompletedSynchronously => true;

            public bool IsCompleted => true;
        }
    }
}
