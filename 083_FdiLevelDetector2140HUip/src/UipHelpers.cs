namespace Fdi.LevelDetector2140HUip
{
    using System;
    using System.Globalization;
    using System.Threading;
    using System.Windows.Threading;
    using System.Xml.Linq;
    using Fdi.DeviceAccess;

    /// <summary>
    /// What every helper hands its callback: the exception when a step failed, else null.
    /// </summary>
    public class Response
    {
        public Exception Exception { get; set; }
    }

    /// <summary>
    /// The results of a read of one attribute of one node.
    /// </summary>
    public class ReadResponse : Response
    {
        public FdiList<ReadResult> ReadResults { get; set; }
    }

    /// <summary>
    /// The device's reply to a HART command sent through direct access, each part as hex text: the command number
    /// (decimal), the response code byte, the field device status byte and the reply's data bytes.
    /// </summary>
    public class TransferResponse : Response
    {
        public string CommandNumber { get; set; }

        public string ResponseCode { get; set; }

        public string DeviceStatus { get; set; }

        public string DataBytes { get; set; }
    }

    public class CreateSubscriptionResponse : Response
    {
        public SubscriptionId SubscriptionId { get; set; }
    }

    public class SubscribeResponse : Response
    {
        public FdiList<SubscribeResult> SubscribeResults { get; set; }
    }

    public class UnsubscribeResponse : Response
    {
        public FdiList<UnsubscribeResult> UnsubscribeResults { get; set; }
    }

    /// <summary>
    /// Reads one attribute of a node through the device model; the callback gets the response on the caller's
    /// dispatcher thread, so it may touch the UI.
    /// </summary>
    public class ReadHelper
    {
        private readonly Dispatcher _dispatcher;
        private readonly IDeviceAccess _deviceAccess;

        public ReadHelper(Dispatcher dispatcher, IDeviceAccess deviceAccess)
        {
            _dispatcher = dispatcher;
            _deviceAccess = deviceAccess;
        }

        /// <summary>Starts the read of the node's attribute (online or offline as the UIP runs); the result can cancel it.</summary>
        public IAsyncResult StartRead(string nodeId, AttributeType attributeType, Action<ReadResponse> readResponseCallback)
        {
            var readResponse = new ReadResponse();
            var readSpecifiers = new FdiList<ReadSpecifier> { new ReadSpecifier(new NodeSpecifier(nodeId, ucLevelDetector2140H.isDevOnline), attributeType) };
            try
            {
                return _deviceAccess.DeviceModel.BeginRead(readSpecifiers, false, 0, ar =>
                {
                    try
                    {
                        readResponse.ReadResults = _deviceAccess.DeviceModel.EndRead(ar);
                    }
                    catch (Exception e)
                    {
                        readResponse.Exception = e;
                    }

                    _dispatcher.BeginInvoke(new Action(() => readResponseCallback(readResponse)));
                }, "BeginRead");
            }
            catch (Exception e)
            {
                readResponse.Exception = e;
                _dispatcher.BeginInvoke(new Action(() => readResponseCallback(readResponse)));
                return null;
            }
        }

        /// <summary>Cancels a read StartRead started; a failure to cancel is dropped.</summary>
        public void CancelRead(IAsyncResult readAsyncResult)
        {
            try
            {
                _deviceAccess.DeviceModel.CancelRead(readAsyncResult);
            }
            catch
            {
                // discard it
            }
        }
    }

    /// <summary>
    /// Sends one HART command to the device through direct access (the HART profile's sendData element, the request
    /// bytes as hex) and hands the parts of the device's reply (receiveData) to the callback on the caller's
    /// dispatcher thread. The device takes a command only in direct access, which its lock holder may enter: the
    /// helper enters it for the command, under the lock the UIP's screen holds for its user, and leaves it again
    /// once the reply is in.
    /// </summary>
    public class TransferHelper
    {
        private static readonly XNamespace HartProfile = "http://CYVOVAN/2012/FDI/PROFILE/HART";

        private readonly Dispatcher _dispatcher;
        private readonly IDeviceAccess _deviceAccess;

        public TransferHelper(Dispatcher dispatcher, IDeviceAccess deviceAccess)
        {
            _dispatcher = dispatcher;
            _deviceAccess = deviceAccess;
        }

        public IAsyncResult StartTransfer(int commandNumber, string dataFrame, Action<TransferResponse> transferResponseCallback)
        {
            var transferResponse = new TransferResponse();
            var sendData = new XElement(HartProfile + "sendData",
                new XAttribute("COMMAND", commandNumber.ToString(CultureInfo.InvariantCulture)),
                new XAttribute("REQUEST", dataFrame ?? string.Empty)).ToString();
            var directAccess = _deviceAccess.DirectAccess;
            try
            {
                directAccess.EndInitDirectAccess(directAccess.BeginInitDirectAccess(string.Empty, null, "BeginInitDirectAccess"));
                return directAccess.BeginTransfer(sendData, ar =>
                {
                    try
                    {
                        try
                        {
                            var receiveData = XElement.Parse(directAccess.EndTransfer(ar));
                            string reply = (string)receiveData.Attribute("REPLY") ?? string.Empty;
                            transferResponse.CommandNumber = (string)receiveData.Attribute("COMMAND");
                            transferResponse.ResponseCode = reply.Length >= 2 ? reply.Substring(0, 2) : string.Empty;
                            transferResponse.DeviceStatus = reply.Length >= 4 ? reply.Substring(2, 2) : string.Empty;
                            transferResponse.DataBytes = reply.Length > 4 ? reply.Substring(4) : string.Empty;
                        }
                        finally
                        {
                            directAccess.EndExitDirectAccess(directAccess.BeginExitDirectAccess(false, null, "BeginExitDirectAccess"));
                        }
                    }
                    catch (Exception e)
                    {
                        transferResponse.Exception = e;
                    }

                    _dispatcher.BeginInvoke(new Action(() => transferResponseCallback(transferResponse)));
                }, "BeginTransfer");
            }
            catch (Exception e)
            {
                transferResponse.Exception = e;
                _dispatcher.BeginInvoke(new Action(() => transferResponseCallback(transferResponse)));
                return null;
            }
        }
    }

    /// <summary>
    /// Creates subscriptions, subscribes and unsubscribes monitored items through the device model; each callback
    /// gets its response on the caller's dispatcher thread.
    /// </summary>
    public class SubscriptionHelper
    {
        private readonly Dispatcher _dispatcher;
        private readonly IDeviceAccess _deviceAccess;

        public SubscriptionHelper(Dispatcher dispatcher, IDeviceAccess deviceAccess)
        {
            _dispatcher = dispatcher;
            _deviceAccess = deviceAccess;
        }

        public void StartCreateSubscription(uint requestedUpdateRate, DataChangeCallback dataChangeCallback, Action<CreateSubscriptionResponse> responseCallback)
        {
            var response = new CreateSubscriptionResponse();
            Run(response, responseCallback, done => _deviceAccess.DeviceModel.BeginCreateSubscription(requestedUpdateRate, dataChangeCallback, ar =>
            {
                done(() => response.SubscriptionId = _deviceAccess.DeviceModel.EndCreateSubscription(ar));
            }, "BeginCreateSubscription"));
        }

        public void StartSubscribe(SubscriptionId subscriptionId, FdiList<MonitoredItemSpecifier> monitoredItemsToAdd, Action<SubscribeResponse> responseCallback)
        {
            var response = new SubscribeResponse();
            Run(response, responseCallback, done => _deviceAccess.DeviceModel.BeginSubscribe(subscriptionId, monitoredItemsToAdd, false, ar =>
            {
                done(() => response.SubscribeResults = _deviceAccess.DeviceModel.EndSubscribe(ar));
            }, "BeginSubscribe"));
        }

        public void StartUnsubscribe(SubscriptionId subscriptionId, FdiList<MonitoredItemId> monitoredItemIds, Action<UnsubscribeResponse> responseCallback)
        {
            var response = new UnsubscribeResponse();
            Run(response, responseCallback, done => _deviceAccess.DeviceModel.BeginUnsubscribe(subscriptionId, monitoredItemIds, ar =>
            {
                done(() => response.UnsubscribeResults = _deviceAccess.DeviceModel.EndUnsubscribe(ar));
            }, "BeginUnsubscribe"));
        }

        /// <summary>
        /// Starts the call; its completion runs the End step, records an exception of either step in the response
        /// and posts the response to the callback on the dispatcher, once.
        /// </summary>
        private void Run<T>(T response, Action<T> responseCallback, Action<Action<Action>> begin) where T : Response
        {
            Action post = () => _dispatcher.BeginInvoke(new Action(() => responseCallback(response)));
            try
            {
                begin(end =>
                {
                    try
                    {
                        end();
                    }
                    catch (Exception e)
                    {
                        response.Exception = e;
                    }

                    post();
                });
            }
            catch (Exception e)
            {
                response.Exception = e;
                post();
            }
        }
    }

    /// <summary>
    /// An IAsyncResult that the UIP completes itself (ReportCompletion or ReportFailure); the callback runs once it
    /// is completed, and Result waits for it and gives the value, or throws the reported failure.
    /// </summary>
    public class ManualAsyncResult<T> : IAsyncResult
    {
        private readonly AsyncCallback _callback;
        private readonly ManualResetEvent _completed = new ManualResetEvent(false);
        private T _result;
        private Exception _exception;
        private int _isCompleted;

        public ManualAsyncResult(AsyncCallback callback, object asyncState)
        {
            _callback = callback;
            AsyncState = asyncState;
        }

        public object AsyncState { get; }

        public WaitHandle AsyncWaitHandle => _completed;

        public bool CompletedSynchronously => false;

        public bool IsCompleted => _isCompleted != 0;

        public T Result
        {
            get
            {
                _completed.WaitOne();
                if (_exception != null)
                {
                    throw _exception;
                }

                return _result;
            }
        }

        public void ReportCompletion(T result)
        {
            Complete(result, null);
        }

        public void ReportFailure(Exception exception)
        {
            Complete(default(T), exception);
        }

        private void Complete(T result, Exception exception)
        {
            if (Interlocked.Exchange(ref _isCompleted, 1) != 0)
            {
                throw new InvalidOperationException("The operation was already completed.");
            }

            _result = result;
            _exception = exception;
            _completed.Set();
            _callback?.Invoke(this);
        }
    }
}
