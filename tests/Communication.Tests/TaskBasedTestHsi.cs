/*
 * Assembles a task-based HSI for the tests. TaskBasedTestHsiProvider builds a TestHsiComm around a
 * dispatcher, and the dispatcher's processor uses TestMessageBuilder, TestResponseValidator and
 * TestHostComm. A send leaves TestHsiComm.QueueSendRequest and is composed into a
 * HartHostSpecifier addressed by the device Sid. TestHostComm.SendAsync answers it,
 * TestResponseValidator judges it, and it comes back as HartResponseData. Identify requests are
 * refused with NotSupportedException along this chain.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DeviceHost;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Communication.Hsi.Common;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Diagnostics;
using Velledex.CCS.Hsi.Async;

namespace Communication.Tests
{
    // A task-based HSI built as the FDI and GPE channels build theirs: 112's dispatcher and processor over a host
    // comm. The host comm answers each device from what it was sent (the device's host path, then the request bytes)
    // and can hold a device busy.

    internal sealed class TestHostComm : ITaskBasedHostComm
    {
        /// <summary>
        /// Gates per host path. A send to a held path awaits its gate's task until Release
        /// completes it. Holding a path again replaces its gate, so Release completes only the
        /// newest one.
        /// </summary>
        private readonly ConcurrentDictionary<string, TaskCompletionSource<bool>> _holds = new ConcurrentDictionary<string, TaskCompletionSource<bool>>();
        /// <summary>
        /// Host paths whose next send throws. That send removes the entry.
        /// </summary>
        private readonly ConcurrentDictionary<string, bool> _fails = new ConcurrentDictionary<string, bool>();

        /// <summary>
        /// Raised once per InitializeAsync, with the configuration's Name and true.
        /// </summary>
        public event Action<string, bool> HostConnectionEvent;

        /// <summary>What reached the host, as "host path:first request byte".</summary>
        public ConcurrentQueue<string> Sent { get; } = new ConcurrentQueue<string>();

        public bool Initialized { get; private set; }

        public void Hold(string hostPath) => _holds[hostPath] = new TaskCompletionSource<bool>();

        /// <summary>The next send to that host path throws, as a host comm whose port went away.</summary>
        public void FailOnce(string hostPath) => _fails[hostPath] = true;

        public void Release(string hostPath)
        {
            // The gate is removed before it is completed, so later sends no longer wait. Releasing
            // an unheld path does nothing.
            if (_holds.TryRemove(hostPath, out var hold)) hold.TrySetResult(true);
        }

        public async Task<bool> SendAsync(HostSpecifierBase request)
        {
            var hart = (HartHostSpecifier)request;
            // The throw comes before anything is added to Sent, so Sent lists only sends that got
            // through.
            if (_fails.TryRemove(hart.HostPath, out _)) throw new InvalidOperationException("the host is gone");
            // The send is recorded before any hold is awaited, so a held send already appears in
            // Sent.
            Sent.Enqueue(hart.HostPath + ":" + hart.HartMessageToDevice[0]);
            if (_holds.TryGetValue(hart.HostPath, out var hold)) await hold.Task;
            // The reply is the ASCII host path followed by the request bytes: path "A" with
            // request { 2 } gives { 0x41, 0x02 }.
            hart.HartMessageFromDevice = Encoding.ASCII.GetBytes(hart.HostPath).Concat(hart.HartMessageToDevice).ToArray();
            // This state is what makes TestResponseValidator return Complete.
            hart.HartCompletionState = HartCompletion.CompletedSuccess;
            return true;
        }

        public Task<bool> InitializeAsync(IHsiConfiguration configuration)
        {
            Initialized = true;
            HostConnectionEvent?.Invoke(configuration.Get("Name", string.Empty), true);
            return Task.FromResult(true);
        }

        public Task<bool> ShutdownAsync()
        {
            Initialized = false;
            return Task.FromResult(true);
        }
    }

    internal sealed class TestMessageBuilder : IMessageBuilder
    {
        /// <summary>
        /// Passes the request bytes on unchanged, addressed by the device Sid as host path.
        /// </summary>
        public HostSpecifierBase ComposeRequest(HsiRequestBase hsiRequest) =>
            new HartHostSpecifier(hsiRequest.Specifier.RequestData.RequestData, 0, hsiRequest.Specifier.Device.Sid);

        public HostSpecifierBase ComposeRequest(IdentifyRequest hsiRequest) => throw new NotSupportedException();

        /// <summary>
        /// Only the device's reply bytes reach the response; the other fields are zero.
        /// </summary>
        public ResponseBase DecomposeResponse(HostSpecifierBase hostSpecifier) =>
            new HartResponseData(0, 0, 0, ((HartHostSpecifier)hostSpecifier).HartMessageFromDevice, 0);

        public DeviceInformation FetchDeviceInformation(HostSpecifierBase hostSpecifier) => throw new NotSupportedException();
    }

    internal sealed class TestResponseValidator : IResponseValidator
    {
        /// <summary>
        /// Any completion state other than CompletedSuccess becomes CommlayerError.
        /// </summary>
        public HsiRequestCompletion EvaluateResponse(HostSpecifierBase hostSpecifier) =>
            ((HartHostSpecifier)hostSpecifier).HartCompletionState == HartCompletion.CompletedSuccess ? HsiRequestCompletion.Complete : HsiRequestCompletion.CommlayerError;
    }

    /// <summary>The channel: requests go to 112's dispatcher as the FDI and GPE channels hand them on.</summary>
    internal sealed class TestHsiComm : IHsiComm
    {
        private readonly IHsiConfiguration _configuration;

        public TestHsiComm(IHsiConfiguration configuration, TaskBasedHsiRequestDispatcher dispatcher)
        {
            _configuration = configuration;
            Dispatcher = dispatcher;
        }

        /// <summary>
        /// Connection events are never raised here, and subscriptions are ignored.
        /// </summary>
        public event Action<string, bool> HostConnectionEvent
        {
            add { }
            remove { }
        }

        public TaskBasedHsiRequestDispatcher Dispatcher { get; }

        public bool Initialized { get; private set; }

        public bool WasShutDown { get; private set; }

        public void Initialize()
        {
            // Blocks until the dispatcher is initialized, and only then sets Initialized.
            Dispatcher.InitializeAsync(_configuration).Wait();
            Initialized = true;
        }

        public void Shutdown()
        {
            Initialized = false;
            // WasShutDown stays true after this call, so a test can check it once the
            // configuration has been removed.
            WasShutDown = true;
            Dispatcher.ShutdownAsync().Wait();
        }

        public void QueueSendRequest(SpecifierBase sendSpec, AsyncResult<SendRequestResult> sendRequestAsyncResult)
        {
            // Blocks until the dispatcher accepts the request, not until it completes; completion
            // is signalled on the AsyncResult. A specifier other than SendRequestSpecifier fails
            // the cast.
            Dispatcher.AddRequestAsync(new HartHsiRequest((SendRequestSpecifier)sendSpec, sendRequestAsyncResult)).Wait();
        }

        public void QueueIdentifyRequest(IdentifyDeviceSpecifier identifyDeviceSpecifier, AsyncResult<IdentifyDeviceResult> identifyRequestAsyncResult) =>
            throw new NotSupportedException();

        public void CancelRequest(CancelRequestSpecifier spec, AsyncResult<CancelRequestResult> cancelRequestAsyncResult) =>
            Dispatcher.CancelRequestAsync(new CancelRequest(spec, cancelRequestAsyncResult)).Wait();
    }

    internal sealed class TaskBasedTestHsiProvider : IHsiProvider
    {
        private readonly DeviceStack _stack;

        public TaskBasedTestHsiProvider(DeviceStack stack)
        {
            _stack = stack;
        }

        /// <summary>
        /// One host comm per provider, shared by every channel this provider creates.
        /// </summary>
        public TestHostComm HostComm { get; } = new TestHostComm();

        public TestHsiComm Comm { get; private set; }

        /// <summary>
        /// The processor and the dispatcher share the name and the logger. Tests call this directly
        /// to build a dispatcher without a provider.
        /// </summary>
        public static TaskBasedHsiRequestDispatcher CreateDispatcher(string name, ITaskBasedHostComm hostComm, Velledex.CCS.Common.Logging.Interfaces.ILogger logger) =>
            new TaskBasedHsiRequestDispatcher(name, new TaskBasedHsiRequestProcessor(name, new TestMessageBuilder(), new TestResponseValidator(), hostComm, logger), logger, new DiagnosticCollector());

        public IHsiComm Create(IHsiConfiguration hsiConfig)
        {
            // Each Create replaces Comm, so Comm refers to the most recent channel. Its dispatcher
            // is named after the configuration's Name.
            Comm = new TestHsiComm(hsiConfig, CreateDispatcher(hsiConfig.Get("Name", string.Empty), HostComm, _stack.Logger));
            return Comm;
        }
    }
}
