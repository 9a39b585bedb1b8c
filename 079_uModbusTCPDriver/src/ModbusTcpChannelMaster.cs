/*
 * Runs a Modbus TCP master: callers queue request frames, and one background worker thread sends
 * them one at a time over TCP clients kept in a map by connection id, then parses each reply with
 * a byte-level state machine. Connect, Reconnect and Disconnect add, replace and remove map
 * entries. Transfer enqueues a request and returns an async result, which the worker later
 * completes with the reply bytes and a status code. The worker cycles through the None, Ready,
 * Send, Receive, Retry and Completed states, reading into a fixed buffer that ProcessResponseData
 * walks one field at a time. The queue and the map share one lock, and Dispose stops the loop,
 * completes pending callers with null data and disposes every client.
 */
using Velledex.Modbus.Common.Logger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using uModbus.TCPDriver.Core;

namespace uModbus.TCPDriver
{
    /// <summary>
    /// One instance owns one worker thread and one receive buffer, so requests on every connection
    /// in the map are handled strictly one after another, whichever connection each one names.
    /// </summary>
    public class ModbusTcpChannelMaster : IDisposable
    {
        #region Fields

        /// <summary>
        /// Connection id to client. Entries are added and removed under _RequestQueueLock, and the
        /// field is set to null by Dispose.
        /// </summary>
        private Dictionary<Guid, ModbusTCPClient> _SocketMap;
        /// <summary>
        /// Walks the ordered frame states for the reply being parsed. It starts on the generic
        /// start pattern and is replaced by a function-specific sequence once the function code
        /// byte is read.
        /// </summary>
        private IEnumerator<FrameState> _FrameEnum;
        /// <summary>
        /// The worker sets this when its loop exits.
        /// </summary>
        AutoResetEvent _MainThreadCloseEvent;
        /// <summary>
        /// Armed after each send with the client's RequestTimeout; the Receive state moves to Retry
        /// once it reports IsExpired.
        /// </summary>
        readonly HiPerfTimer _Timer = new HiPerfTimer();
        /// <summary>
        /// Parse state of the current reply. Send resets it to None, and Respond hands back bytes
        /// only when it is Ready or Complete.
        /// </summary>
        FrameState _FrameState;
        /// <summary>
        /// Capacity of the receive buffer. A reply that does not fit makes ReadIntoBuffer throw,
        /// which ends the request with BadCommunicationError.
        /// </summary>
        static readonly int _maxBuffSize = 1024;

        /// <summary>
        /// this will hold the current position of data from the received data stream
        /// </summary>
        private int _CurrentPosition;

        /// <summary>
        /// this will hold the process cursor pointing to the current processing
        /// position of the databuffer
        /// </summary>
        private int _ProcessCursorPosition;

        /// <summary>
        /// data buffer will hold the data that been received through the socket
        /// </summary>
        private byte[] _DataBuffer;

        /// <summary>
        /// Buffer index of the slave address byte. Respond copies from here up to the cursor, so
        /// the six-byte TCP prefix is left out of the data returned to the caller.
        /// </summary>
        private int _FrameStart;

        /// <summary>
        /// Pending requests in arrival order. Transfer adds to it; the worker, CancelTransfer and
        /// CancelRequest take from it.
        /// </summary>
        private readonly Queue<ModbusRequest> _RequestQueue;

        /// <summary>
        /// Guards both the request queue and the connection map, because callers and the worker
        /// thread touch them at the same time.
        /// </summary>
        private readonly object _RequestQueueLock;

        /// <summary>
        /// Current state of the worker loop. It starts at the enum's default value.
        /// </summary>
        private RequestState _SendState;

        /// <summary>
        /// Status handed to the caller as StatusCode. It is set to Good before each send and
        /// overwritten by failures, timeouts or the code in an exception reply.
        /// </summary>
        private ModbusResponseCodes _ErrorCode;

        /// <summary>
        /// Fields parsed from the reply. A fresh instance is created after every send, so no field
        /// carries over from a previous attempt.
        /// </summary>
        private ModbusFrame _ResponseFrame;
        /// <summary>
        /// Transaction identifier written into each request header. A reply is accepted only if its
        /// first two bytes equal this value.
        /// </summary>
        private ushort _Identifier;
        /// <summary>
        /// Loop condition for the worker; Dispose sets it to true.
        /// </summary>
        private bool _StopMaster;
        /// <summary>
        /// The request the worker is handling, or null between requests.
        /// </summary>
        private ModbusRequest _CurrentRequest;
        #endregion

        #region constructors

        /// <summary>
        /// Cunstructor
        /// </summary>
        public ModbusTcpChannelMaster()
        {
            // The queue and lock are created before the thread starts, because the worker polls
            // the queue straight away.
            _RequestQueue = new Queue<ModbusRequest>();
            _RequestQueueLock = new object(); _DataBuffer = new byte[_maxBuffSize];
            _SocketMap = new Dictionary<Guid, ModbusTCPClient>();
            _StopMaster = false;
            // The worker starts here, before any connection exists. Until a request arrives it
            // idles in the Ready state, sleeping 100 ms per poll.
            Thread mainThread = new Thread(new ThreadStart(ProcessRequests));
            // As a background thread the worker does not keep the process alive on its own.
            mainThread.IsBackground = true;
            mainThread.Name = Guid.NewGuid().ToString();
            mainThread.Start();
            // The worker tests this for null before signalling it when its loop ends.
            _MainThreadCloseEvent = new AutoResetEvent(false);
        }
        #endregion

        #region public methods

        /// <summary>
        /// Opens the socket connection
        /// </summary>
        /// <returns>True if the socket is connected</returns>
        public bool Connect(String ipAddress, int port, bool oneSockerPerChannel, int connectionTimeout,
                            int requestTimeout, int numOfRetryAttempts, int interRequestDelay, out Guid commID)
        {
            ModbusTCPClient socket = null;
            // Parse throws on a malformed address before the map is touched, and that exception is
            // not caught by the handlers below.
            IPAddress host = IPAddress.Parse(ipAddress);

            // In shared mode every caller gets the first client in the map, whatever address and
            // port are given. That client is returned as true without its connection state being
            // checked.
            if (oneSockerPerChannel)
            {
                if (_SocketMap.Count > 0)
                {
                    commID = _SocketMap.Keys.FirstOrDefault();
                    socket = _SocketMap[commID];
                    return true;
                }

                // The new client is put in the map before it connects, so that the finally block
                // can take it out again if the attempt fails.
                socket = new ModbusTCPClient(host, port, connectionTimeout,
                                                         requestTimeout,
                                                         numOfRetryAttempts, interRequestDelay);
                lock (_RequestQueueLock) _SocketMap.Add(socket.CommId, socket);
                commID = socket.CommId;
            }
            else
            {
                // Otherwise an existing client is reused when its address string matches. The port
                // is not compared, so two ports on one host share a client.
                socket = _SocketMap.Values.FirstOrDefault(m => m.IPAddress.ToString() == host.ToString());

                if (socket == null)
                {
                    socket = new ModbusTCPClient(host, port, connectionTimeout,
                                                            requestTimeout,
                                                            numOfRetryAttempts, interRequestDelay);
                    lock (_RequestQueueLock) _SocketMap.Add(socket.CommId, socket);
                    commID = socket.CommId;
                }
                else
                {
                    commID = socket.CommId;
                    // A reused client that is still connected returns at once. A disconnected one
                    // falls through and connects again on the same object.
                    if (socket.Connected)
                    {
                        return socket.Connected;
                    }
                }
            }


            try
            {
                // Waits at most ConnectionTimeout milliseconds. An unfinished task returns false,
                // and the finally block then removes the client and disposes it.
                Task task = socket.ConnectAsync(host, port);
                task.Wait(socket.ConnectionTimeout);

                if (!task.IsCompleted)
                {
                    return false;
                }

                if (!socket.Connected)
                {
                    Logger.LogInfo(string.Format("Failed to connect within the given time {0} milliSec for IPAddress {1} & port {2}.", socket?.ConnectionTimeout, host, port));
                    return false;
                }

                // Initialize runs only once the connection is up.
                socket.Initialize();
                return socket.Connected;
            }
            catch (ArgumentNullException argNullEx)
            {
                Logger.LogError("ModbusTcpChannelMaster:: Open: " + argNullEx.ToString());
                // Each handler logs the error and throws a new exception of the same type whose
                // message is the text of the original exception.
                throw new ArgumentNullException(argNullEx.ToString());
            }
            catch (ArgumentOutOfRangeException argOutOfRangeEx)
            {
                Logger.LogError("ModbusTcpChannelMaster:: Open: " + argOutOfRangeEx.ToString());
                throw new ArgumentOutOfRangeException(argOutOfRangeEx.ToString());
            }
            catch (System.Net.Sockets.SocketException socketException)
            {
                Logger.LogError("ModbusTcpChannelMaster:: Open: " + socketException.ToString());
                // Only the error code is carried over into the new SocketException.
                throw new System.Net.Sockets.SocketException(socketException.ErrorCode);
            }

            catch (Exception ex)
            {
                Logger.LogError("ModbusTcpChannelMaster:: Open: " + ex.ToString());
                throw new Exception(ex.ToString());
            }
            finally
            {
                // This runs on every exit from the try block, whether it returns or throws. Any
                // client that is not connected at that point is removed and disposed, so after a
                // failed Connect the commID out value names no entry in the map.
                if (!socket.Connected)
                {
                    lock (_RequestQueueLock) _SocketMap?.Remove(socket.CommId);
                    socket.Dispose();
                    socket = null;
                }
            }
        }

        /// <summary>
        /// For a known id whose client has dropped, this builds a new client with the same address,
        /// port, timeouts, retries and delay, connects it and swaps it into the map. It returns
        /// false for an unknown id and true for a client that is already connected.
        /// </summary>
        public bool Reconnect(Guid commId)
        {
            var socket = GetModbusTCPClient(commId);
            if (socket != null)
            {
                try
                {
                    if (!socket.Connected)
                    {
                        // The old client is closed before its settings are read back to build the
                        // replacement.
                        socket.Close();
                        socket = new ModbusTCPClient(socket.IPAddress, socket.Port, socket.ConnectionTimeout,
                                                      socket.RequestTimeout, socket.NumOfRetryAttempts, socket.InterRequestDelay);

                        IAsyncResult asyncResult = socket.BeginConnect(socket.IPAddress, socket.Port, null, null);
                        // The wait is bounded by ConnectionTimeout. EndConnect is called either
                        // way, and any connect error it raises reaches the handlers below.
                        asyncResult.AsyncWaitHandle.WaitOne(socket.ConnectionTimeout);
                        socket.EndConnect(asyncResult);

                        if (!socket.Connected)
                        {
                            Logger.LogInfo(string.Format("Failed to connect within the given time {0} milliSec for IPAddress {1} & port {2}.", socket?.ConnectionTimeout, socket.IPAddress, socket.Port));
                            // On failure the map still holds the old, closed client under this id.
                            return false;
                        }

                        socket.Initialize();
                        // The replacement takes over the same id, so requests already queued for
                        // that id go to the new connection.
                        lock (_RequestQueueLock) _SocketMap[commId] = socket;
                    }
                }
                catch (ArgumentNullException argNullEx)
                {
                    Logger.LogError("ModbusTcpChannelMaster:: Reconnect: " + argNullEx.ToString());
                    throw new ArgumentNullException(argNullEx.ToString());
                }
                catch (ArgumentOutOfRangeException argOutOfRangeEx)
                {
                    Logger.LogError("ModbusTcpChannelMaster:: Reconnect: " + argOutOfRangeEx.ToString());
                    throw new ArgumentOutOfRangeException(argOutOfRangeEx.ToString());
                }
                catch (System.Net.Sockets.SocketException socketException)
                {
                    Logger.LogError("ModbusTcpChannelMaster:: Reconnect: " + socketException.ToString());
                    throw new System.Net.Sockets.SocketException(socketException.ErrorCode);
                }

                catch (Exception ex)
                {
                    Logger.LogError("ModbusTcpChannelMaster:: Reconnect: " + ex.ToString());
                    throw new Exception(ex.ToString());
                }
            }

            // When the client was already connected no swap happens, and this reports the existing
            // client's state.
            return socket != null && socket.Connected;
        }

        /// <summary>
        /// closes the port
        /// </summary>
        /// <returns>bool - True</returns>
        public bool Disconnect(Guid commID)
        {
            bool result = false;
            ModbusTCPClient socket = GetModbusTCPClient(commID);
            if (socket == null)
            {
                // An unknown id throws here, before any request is cancelled.
                throw new NullReferenceException("CommID is not valid or No socket is connect with the id " + commID);
            }
            try
            {
                if (socket != null)
                {
                    // CancelRequest completes with null data the request in flight and every
                    // queued request, whichever connection they belong to.
                    CancelRequest();
                    // Once the client is removed, later requests naming this id fail in the
                    // worker's Ready state with BadCommunicationError.
                    socket.Dispose();
                    socket.Close();
                    socket = null;
                    lock (_RequestQueueLock) _SocketMap.Remove(commID);
                    result = true;
                }
            }

            catch (Exception ex)
            {
                // Any failure while closing is logged and then rethrown as a general Exception
                // carrying the full original text.
                Logger.LogFatal("ModbusTcpChannelMaster:Disconnect()", "Expection occure while closing the serial port" + ex.Message);
                throw new Exception(ex.ToString());
            }

            return result;

        }

        /// <summary>
        /// This will queue the data to be transferred from master to slave
        /// </summary>
        /// <param name="transactionId">Id of the transaction</param>
        /// <param name="commID">Id of the connection to use</param>
        /// <param name="requestData"> data to be transmitted to receiver</param>
        /// <returns>Async result that completes with the response</returns>
        public IAsyncResult Transfer(Guid transactionId, Guid commID, byte[] requestData)
        {
            // An empty or null payload gets null instead of an async result, so callers must check
            // the return value before waiting on it.
            if (requestData == null || requestData.Length == 0)
            {
                Logger.LogError("ModbusTcpChannelMaster::Transfer(byte[] requestData, out ModbusFrame responseFrame): requestData Argument is null");
                return null;
            }

            // The connection id is not checked here. An unknown id is found by the worker, which
            // completes the request with BadCommunicationError.
            var request = new ModbusRequest(transactionId, requestData);
            var operation = new AsyncOperation<ModbusResponse>(null, null);

            request.AsyncResult = operation;
            request.CommID = commID;

            // The worker picks the request up on its next Ready poll, which is at most about 100
            // ms away.
            AddRequest(request);

            return operation;
        }

        /// <summary>
        /// Only a request still waiting in the queue can be cancelled. A request the worker has
        /// already taken carries on to its normal completion.
        /// </summary>
        public void CancelTransfer(Guid transactionId)
        {
            if (_RequestQueue != null && _RequestQueue.Count > 0)
            {
                AsyncOperation<ModbusResponse> asyncResult;
                // The matching request is taken out of the queue and completed with null data.
                asyncResult = RemoveRequest(transactionId)?.AsyncResult as AsyncOperation<ModbusResponse>;
                if (asyncResult != null)
                {
                    // The caller sees Data as null and StatusCode at its default value.
                    var response = new ModbusResponse();
                    response.Data = null;
                    asyncResult.Complete(response);
                }
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Reads the exception code at fixed offsets from the start of the buffer. Index 7 is the
        /// function code, which follows the six-byte TCP prefix and the slave address, and index 8
        /// is the byte after it. For example, a function byte of 0x83 has bit 0x80 set, so the byte
        /// at index 8 is returned. With the bit clear, or a null buffer, the result is 0.
        /// </summary>
        private byte GetResponseCode(byte[] buffer)
        {
            byte responseCode = 0;

            if (buffer == null)
            {
                Logger.LogError("ModbusTcpChannelMaster::GetErrorCode:Response data buffer is empty");
                return responseCode;
            }

            if ((buffer[7] & 128) == 128)
            {
                responseCode = buffer[8];
            }
            return responseCode;
        }

        private ModbusTCPClient GetModbusTCPClient(Guid socketId)
        {
            ModbusTCPClient modbusClient = null;
            // Connect, Reconnect and Disconnect change the map on caller threads while the worker
            // looks clients up, so both sides take the queue lock.
            lock (_RequestQueueLock)
            {
                // An unknown id gives null, and callers branch on that.
                if (_SocketMap.ContainsKey(socketId))
                {
                    _SocketMap.TryGetValue(socketId, out modbusClient);
                }
            }

            return modbusClient;
        }

        /// <summary>
        /// Adding request to the queue
        /// </summary>
        /// <param name="request">Instance of the request to be added to the queue</param>
        private void AddRequest(ModbusRequest request)
        {
            lock (_RequestQueueLock)
            {
                _RequestQueue.Enqueue(request);
            }
        }

        /// <summary>
        /// Take the out from the queue
        /// </summary>
        /// <returns></returns>
        private ModbusRequest GetNextRequest()
        {
            // Taking the request under the lock means that a given request is removed by only one
            // thread, whether that is the worker or a cancelling caller.
            ModbusRequest nextRequest = null;
            lock (_RequestQueueLock)
            {
                if (_RequestQueue.Count <= 0)
                {
                    return null;
                }

                if (_RequestQueue.Count > 0)
                {
                    nextRequest = _RequestQueue.Dequeue();
                }
            }

            return nextRequest;
        }

        private ModbusRequest RemoveRequest(Guid transactionId)
        {
            ModbusRequest nextRequest = null;
            lock (_RequestQueueLock)
            {
                if (_RequestQueue.Count <= 0)
                {
                    return null;
                }

                if (_RequestQueue.Count > 0)
                {
                    // Takes the first queued request with the given transaction id out of the queue.
                    // The request being processed has already left the queue and is not found.
                    for (int count = _RequestQueue.Count; count > 0; count--)
                    {
                        ModbusRequest request = _RequestQueue.Dequeue();
                        // Each request is dequeued and put back at the tail except the first
                        // match, so the others keep their order. For example, A, B, C with B
                        // matching leaves A, C. Any later request with the same id stays in the
                        // queue.
                        if (nextRequest == null && request != null && request.TransactionId == transactionId)
                        {
                            nextRequest = request;
                            continue;
                        }
                        _RequestQueue.Enqueue(request);
                    }
                }
            }
            return nextRequest;
        }

        private void Send()
        {
            // Parsing restarts from None, so ProcessResponseData first loads the generic start
            // pattern.
            _FrameState = FrameState.None;
            // The buffer and cursors are cleared before every send, including retries. This keeps
            // each reply starting at index 0, which the fixed offsets in GetResponseCode and the
            // copy from index 0 in ObjectValues rely on.
            Reset();

            if (_CurrentRequest != null)
            {
                // Building the header increments _Identifier, and the reply is later matched
                // against that new value.
                byte[] requestData = AddTCPHeader();
                Logger.LogInfo($"ModbusTcpChannelMaster::Send:Request Data  =>{BitConverter.ToString(requestData)}");

                var socket = GetModbusTCPClient(_CurrentRequest.CommID);

                // If the connection has gone since Ready, nothing is written and only an error is
                // logged. The worker still moves on to Receive.
                if (requestData != null && socket != null && socket.Writer != null)
                {
                    socket.Writer.Write(requestData, 0, requestData.Length);
                }
                else
                {
                    Logger.LogError($"ModbusTcpChannelMaster::Send: scoket is null => {_CurrentRequest.CommID} ");
                }
            }
        }

        /// <summary>
        /// Prefixes the caller's bytes with six bytes: the transaction identifier, two zero
        /// protocol bytes, and the payload length, each two bytes big-endian. For example,
        /// identifier 0x0012 and a 6-byte payload give 00 12 00 00 00 06 followed by the payload, a
        /// 12-byte frame.
        /// </summary>
        private byte[] AddTCPHeader()
        {
            if (_Identifier > 65535)
            {
                _Identifier = 0;
            }

            // Unchecked ushort arithmetic wraps 65535 to 0.
            _Identifier++;
            byte[] rtuData = _CurrentRequest.Data;
            List<byte> tcpHeader = new List<byte>();

            byte[] identifierBytes = BitConverter.GetBytes(_Identifier);
            // Reversing the bytes from GetBytes gives the big-endian order of Modbus TCP on a
            // little-endian host.
            Array.Reverse(identifierBytes);
            tcpHeader.AddRange(identifierBytes);
            tcpHeader.Add(0x00);
            tcpHeader.Add(0x00);

            // The length counts every byte the caller supplied, starting with the slave address. A
            // payload longer than 65535 fails the parse and is sent with length 0.
            ushort.TryParse(rtuData.Length.ToString(), out ushort length);

            byte[] lengthInBytes = BitConverter.GetBytes(length);
            Array.Reverse(lengthInBytes);
            tcpHeader.AddRange(lengthInBytes);

            tcpHeader.AddRange(rtuData.ToList<byte>());

            return tcpHeader.ToArray();
        }

        /// <summary>
        /// Zeroes both cursors, the frame start and every byte of the buffer.
        /// </summary>
        private void Reset()
        {
            _CurrentPosition = 0;
            _ProcessCursorPosition = 0;
            _FrameStart = 0;
            for (int i = 0; i < _DataBuffer.Length; i++)
            {
                _DataBuffer[i] = default;
            }
        }

        /// <summary>
        /// Worker loop. Each pass handles one state, and every request moves through Ready, Send
        /// and Receive, with optional Retry, to Completed, where Respond completes the caller's
        /// async result.
        /// </summary>
        private void ProcessRequests()
        {
            // Holds the client for the current request across states. It is set in Ready and
            // cleared in Completed.
            ModbusTCPClient socket = null;

            Reset();

            try
            {
                FrameProcessStatus frameStatus = FrameProcessStatus.None;
                while (!_StopMaster)
                {
                    switch (_SendState)
                    {
                        case RequestState.None:
                            // Arms the loop for the next request and clears the status left by the
                            // previous one.
                            _SendState = RequestState.Ready;
                            _ErrorCode = ModbusResponseCodes.Good;
                            break;

                        case RequestState.Ready:
                            _CurrentRequest = GetNextRequest();
                            if (_CurrentRequest != null)
                            {
                                socket = GetModbusTCPClient(_CurrentRequest.CommID);

                                // A request whose id has no client in the map is completed
                                // straight away with BadCommunicationError and is never retried.
                                if (socket == null)
                                {
                                    Logger.LogError($"ModbusTcpChannelMaster::ProcessRequest:Socket is null for commId {_CurrentRequest.CommID}");
                                    _ErrorCode = ModbusResponseCodes.BadCommunicationError;
                                    _SendState = RequestState.Completed;
                                    break;
                                }
                                else
                                {
                                    _SendState = RequestState.Send;
                                }
                            }
                            else
                            {
                                // An empty queue is polled every 100 ms.
                                Thread.Sleep(100);
                            }
                            break;

                        case RequestState.Send:
                            try
                            {
                                _ErrorCode = ModbusResponseCodes.Good;
                                // The inter-request delay comes before every send, retries
                                // included, so each attempt costs at least this long.
                                Thread.Sleep(socket.InterRequestDelay);

                                Send();
                                _ResponseFrame = new ModbusFrame();
                                // The timeout is measured from the end of the write, not from when
                                // the request was dequeued.
                                _Timer.Start(socket.RequestTimeout);
                                _SendState = RequestState.Receive;
                            }
                            catch (Exception ex)
                            {
                                Logger.LogError("ModbusTcpChannelMaster::Send:Exception Occured => " + ex.ToString());
                                _ErrorCode = ModbusResponseCodes.BadCommunicationError;
                                _SendState = RequestState.Completed;
                            }
                            break;

                        case RequestState.Receive:
                            // An expired timer leads to Retry even if part of a reply has already
                            // been parsed.
                            if (_Timer.IsExpired)
                            {
                                _SendState = RequestState.Retry;
                            }
                            else
                            {
                                try
                                {
                                    // The state only reads when bytes are waiting. Otherwise it
                                    // sleeps 5 ms, so the timer is checked roughly every 5 ms.
                                    if (socket != null && socket.Reader != null && socket.Available > 0)
                                    {
                                        // New bytes are appended after any received earlier, and
                                        // _CurrentPosition marks the end of valid data.
                                        int processByteCount = ReadIntoBuffer(socket);
                                        _CurrentPosition += processByteCount;
                                        do
                                        {
                                            // Each call moves through one field. On NotEnoughData
                                            // the loop waits 5 ms and reads again if bytes have
                                            // arrived; if none have, it leaves, and the cursors
                                            // are kept so the next Receive pass resumes at the
                                            // same field.
                                            frameStatus = ProcessResponseData();
                                            if (frameStatus == FrameProcessStatus.NotEnoughData)
                                            {
                                                Thread.Sleep(5);
                                                if (socket.Available > 0 && socket != null && socket.Reader != null)
                                                {
                                                    processByteCount = ReadIntoBuffer(socket);
                                                    _CurrentPosition += processByteCount;
                                                }
                                                else
                                                {
                                                    break;
                                                }
                                            }
                                        } while (frameStatus != FrameProcessStatus.Error && frameStatus != FrameProcessStatus.Completed);

                                        if (frameStatus == FrameProcessStatus.Completed)
                                        {
                                            _SendState = RequestState.Completed;
                                        }

                                        if (frameStatus == FrameProcessStatus.Error)
                                        {
                                            // A parse error is treated like a timeout and leads to
                                            // a resend.
                                            _SendState = RequestState.Retry;
                                        }
                                    }
                                    else
                                    {
                                        Thread.Sleep(5); //processTime
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Logger.LogError("Error while reading from serial port " + ex.Message);
                                    _ErrorCode = ModbusResponseCodes.BadCommunicationError;
                                    _SendState = RequestState.Completed;
                                }
                            }
                            break;

                        case RequestState.Retry:
                            // RetryCount starts from whatever the request holds. Starting from 0
                            // with NumOfRetryAttempts set to 3, a request is sent at most four
                            // times.
                            if (_CurrentRequest.RetryCount < socket.NumOfRetryAttempts)
                            {
                                _CurrentRequest.RetryCount++;
                                _ErrorCode = ModbusResponseCodes.Good;
                                // Stepping back by one makes AddTCPHeader produce the same
                                // identifier again, so the resend carries the transaction id of
                                // the first attempt.
                                _Identifier = (ushort)(_Identifier - 1);

                                Thread.Sleep(5);//processTime
                                _SendState = RequestState.Send;
                            }
                            else
                            {
                                _SendState = RequestState.Completed;
                                // Once retries are used up the status is BadTimeout, whichever
                                // failure caused the last retry.
                                _ErrorCode = ModbusResponseCodes.BadTimeout;
                            }
                            break;

                        case RequestState.Completed:
                            // The state is reset before Respond, so the next pass starts the cycle
                            // for a new request.
                            _SendState = RequestState.None;
                            Respond();
                            socket = null;
                            break;

                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Exception Captured" + ex.ToString());
            }

            // Reached when the stop flag ends the loop or when an exception escapes it.
            if (_MainThreadCloseEvent != null)
            {
                _MainThreadCloseEvent.Set();
            }
        }

        /// <summary>
        /// Completes the current request's async result, then clears the request so the worker sees
        /// null until the next dequeue.
        /// </summary>
        private void Respond()
        {
            byte[] data = null;

            if (_CurrentRequest == null || _CurrentRequest.AsyncResult == null)
            {
                Logger.LogError("ModbusTcpChannelMaster::Respond:CurrentRequest is null");
                return;
            }

            AsyncOperation<ModbusResponse> asyncResult = _CurrentRequest.AsyncResult as AsyncOperation<ModbusResponse>;

            // Bytes are returned only for a frame that reached Ready or Complete. Otherwise Data
            // is null and only the status tells the caller what happened.
            if (_FrameState == FrameState.Ready || _FrameState == FrameState.Complete)
            {
                // The copy runs from the slave address up to the parse cursor. For example, if the
                // map's sequence parses a slave byte, a function byte, a count byte and four data
                // bytes from index 6, the cursor ends at 13 and 7 bytes are returned.
                int frameLength = _ProcessCursorPosition - _FrameStart;
                // An exception reply is only logged here; its bytes are still returned, and its
                // code is carried in StatusCode.
                if (_ResponseFrame.IsErrorFrame)
                {
                    Logger.LogError("ModbusTcpChannelMaster::Respond:Couldn't read complete data...");
                }

                if (asyncResult != null)
                {
                    data = new byte[frameLength];
                    Array.Copy(_DataBuffer, _FrameStart, data, 0, frameLength);
                }
            }

            if (asyncResult != null)
            {
                ModbusResponse response = new ModbusResponse
                {
                    Data = data,
                    StatusCode = (int)_ErrorCode
                };

                asyncResult.Complete(response);
            }

            _CurrentRequest.Data = null;
            _CurrentRequest = null;
        }

        /// <summary>
        /// True when at least reqBytes unread bytes lie between the cursor and the end of received
        /// data. For example, with 9 bytes received and the cursor at 7, a request for 2 bytes is
        /// true and a request for 3 is false.
        /// </summary>
        private bool HasRequiredData(int reqBytes)
        {
            return (_CurrentPosition - (_ProcessCursorPosition + reqBytes)) >= 0;
        }

        private int ReadIntoBuffer(ModbusTCPClient socket)
        {
            // Free space is counted from the end of received data, because the buffer is only
            // emptied by Reset before each send.
            int space = _DataBuffer.Length - _CurrentPosition;
            if (space <= 0)
            {
                throw new InvalidOperationException("ModbusTcpChannelMaster::ReadIntoBuffer:Receive buffer is full");
            }

            // Reads at most the smaller of the bytes available and the free space, and returns the
            // count actually read, which may be less.
            return socket.Reader.Read(_DataBuffer, _CurrentPosition, Math.Min(socket.Available, space));
        }

        /// <summary>
        /// Handles one field per call. It returns More after consuming a field, NotEnoughData with
        /// the cursor unchanged when bytes are missing, Completed at the end of the sequence, or
        /// Error. Most states consume their field, advance the enumerator and take its Current as
        /// the next state.
        /// </summary>
        private FrameProcessStatus ProcessResponseData()
        {
            switch (_FrameState)
            {
                case FrameState.None:
                    // None consumes no bytes. It only loads the start sequence, and its first
                    // state is handled on the next call.
                    _FrameEnum = ModbusFrameStateMap.GetEnumerator(ModbusFrameStateMap.GenericRtuStartPattern);
                    _FrameEnum.MoveNext();
                    _FrameState = _FrameEnum.Current;
                    return FrameProcessStatus.More;

                case FrameState.Identifier:
                    if (HasRequiredData(2))
                    {
                        int transactionIdentifier = ConvertRtuToInt(_DataBuffer, _ProcessCursorPosition, 2);
                        // On a mismatch the cursor stays put and the same two bytes are compared
                        // on each later pass, so the request ends when the timer expires and goes
                        // to Retry.
                        if ((ushort)transactionIdentifier != _Identifier)
                        {
                            return FrameProcessStatus.NotEnoughData;
                        }
                        else
                        {
                            _ProcessCursorPosition += 2;
                            _FrameEnum.MoveNext();
                            _FrameState = _FrameEnum.Current;
                        }
                        return FrameProcessStatus.More;
                    }
                    // A short header falls out of the switch to the throw at the end of the
                    // method.
                    break;

                case FrameState.Protocol:
                    if (HasRequiredData(2))
                    {
                        // Consumes the two-byte protocol field.
                        int protocol = ConvertRtuToInt(_DataBuffer, _ProcessCursorPosition, 2);
                        _ProcessCursorPosition += 2;
                        _FrameEnum.MoveNext();
                        _FrameState = _FrameEnum.Current;
                        return FrameProcessStatus.More;
                    }
                    break;

                case FrameState.MessageLength:
                    if (HasRequiredData(2))
                    {
                        // Consumes the two-byte length field.
                        int completeMessageLength = ConvertRtuToInt(_DataBuffer, _ProcessCursorPosition, 2);
                        _ProcessCursorPosition += 2;
                        _FrameEnum.MoveNext();
                        _FrameState = _FrameEnum.Current;
                        return FrameProcessStatus.More;
                    }
                    break;

                case FrameState.SlaveAddress:
                    if (HasRequiredData(1))
                    {
                        // Records where the payload begins, and that is where Respond later copies
                        // from.
                        _FrameStart = _ProcessCursorPosition;
                        _ResponseFrame.SlaveAddress = _DataBuffer[_ProcessCursorPosition];
                        _ProcessCursorPosition += 1;
                        _FrameEnum.MoveNext();
                        _FrameState = _FrameEnum.Current;
                        return FrameProcessStatus.More;
                    }
                    return FrameProcessStatus.NotEnoughData;

                case FrameState.FunctionCode:
                    if (HasRequiredData(1))
                    {
                        byte functionCode = _DataBuffer[_ProcessCursorPosition];
                        _ResponseFrame.FunctionCode = functionCode;
                        _ProcessCursorPosition += 1;
                        try
                        {
                            // The function code picks the rest of the sequence. A code the map
                            // does not support gives Error, and the worker then resends the
                            // request.
                            _FrameEnum = ModbusFrameStateMap.GetEnumerator(functionCode);
                        }
                        catch (NotImplementedException ex)
                        {
                            Logger.LogFatal("ModbusTcpChannelMaster::ProcessResponseData",
                                            string.Format("ModbusSerialMaster::ProcessResponseData:Exception occurs parsing function code {0}", ex.Message));
                            _ErrorCode = ModbusResponseCodes.Bad;
                            return FrameProcessStatus.Error;
                        }
                        _FrameEnum.MoveNext();
                        _FrameState = _FrameEnum.Current;
                        return FrameProcessStatus.More;
                    }
                    return FrameProcessStatus.NotEnoughData;

                case FrameState.SubFunction:
                    if (HasRequiredData(1))
                    {
                        // Subfunction is 2 bytes
                        _ResponseFrame.SubFunction = (ushort)ConvertRtuToInt(_DataBuffer, _ProcessCursorPosition, 2);
                        _ProcessCursorPosition += 2;
                        _FrameEnum.MoveNext();
                        _FrameState = _FrameEnum.Current;
                        return FrameProcessStatus.More;
                    }
                    return FrameProcessStatus.NotEnoughData;

                case FrameState.ReadCount:
                    if (HasRequiredData(1))
                    {
                        // One-byte byte count, used by the Data state as its length. For example,
                        // 0x04 makes Data wait for four more bytes.
                        _ResponseFrame.DataCount = _DataBuffer[_ProcessCursorPosition];
                        _ProcessCursorPosition += 1;
                        _FrameEnum.MoveNext();
                        _FrameState = _FrameEnum.Current;
                        return FrameProcessStatus.More;
                    }
                    return FrameProcessStatus.NotEnoughData;
                case FrameState.WriteCount:
                    if (HasRequiredData(2))
                    {
                        // Two bytes big-endian, so 00 0A is stored as 10.
                        _ResponseFrame.ReadCount = (ushort)ConvertRtuToInt(_DataBuffer, _ProcessCursorPosition, 2);
                        _ProcessCursorPosition += 2;
                        _FrameEnum.MoveNext();
                        _FrameState = _FrameEnum.Current;
                        return FrameProcessStatus.More;
                    }
                    return FrameProcessStatus.NotEnoughData;

                case FrameState.Address:
                    if (HasRequiredData(2))
                    {
                        // Two bytes big-endian.
                        _ResponseFrame.ReadAddress = (ushort)ConvertRtuToInt(_DataBuffer, _ProcessCursorPosition, 2);
                        _ProcessCursorPosition += 2;
                        _FrameEnum.MoveNext();
                        _FrameState = _FrameEnum.Current;
                        return FrameProcessStatus.More;
                    }
                    return FrameProcessStatus.NotEnoughData;

                case FrameState.Data:
                    if (HasRequiredData(_ResponseFrame.DataCount))
                    {
                        try
                        {
                            // Copies exactly DataCount bytes following the count byte.
                            _ResponseFrame.ResponseData = new byte[_ResponseFrame.DataCount];
                            Array.Copy(_DataBuffer, _ProcessCursorPosition, _ResponseFrame.ResponseData, 0, _ResponseFrame.DataCount);
                            _ProcessCursorPosition += _ResponseFrame.DataCount;
                            _FrameEnum.MoveNext();
                            _FrameState = _FrameEnum.Current;
                            return FrameProcessStatus.More;
                        }
                        catch (Exception ex)
                        {
                            Logger.LogFatal("ModbusTcpChannelMaster::ProcessResponseData",
                                            string.Format("ModbusSerialMaster::ProcessResponseData:Exception occurred while unpacking the data from the databuffer {0}", ex.Message));
                            _ErrorCode = ModbusResponseCodes.Bad;
                            return FrameProcessStatus.Error;
                        }
                    }
                    return FrameProcessStatus.NotEnoughData;
                case FrameState.RegisterValue:
                    if (HasRequiredData(2))
                    {
                        // The two register bytes are kept raw, in wire order.
                        _ResponseFrame.ResponseData = new byte[2];
                        Array.Copy(_DataBuffer, _ProcessCursorPosition, _ResponseFrame.ResponseData, 0, 2);
                        _ProcessCursorPosition += 2;
                        _FrameEnum.MoveNext();
                        _FrameState = _FrameEnum.Current;
                        return FrameProcessStatus.More;
                    }
                    return FrameProcessStatus.NotEnoughData;
                case FrameState.CoilOutput:
                    if (HasRequiredData(2))
                    {
                        byte[] writeCoilBytes = new byte[2];
                        Array.Copy(_DataBuffer, _ProcessCursorPosition, writeCoilBytes, 0, 2);
                        _ResponseFrame.ResponseData = new byte[1];
                        // The two wire bytes collapse to one byte: COIL_ON when IsCoilOn accepts
                        // them, and 0 for any other pair.
                        _ResponseFrame.ResponseData = IsCoilOn(writeCoilBytes) ? new byte[] { ModbusConstants.COIL_ON } : new byte[1];

                        _ProcessCursorPosition += 2;
                        _FrameEnum.MoveNext();
                        _FrameState = _FrameEnum.Current;
                        return FrameProcessStatus.More;
                    }
                    return FrameProcessStatus.NotEnoughData;

                case FrameState.ExceptionStatus:
                    if (HasRequiredData(1))
                    {
                        // One raw byte.
                        _ResponseFrame.ResponseData = new byte[1];
                        Array.Copy(_DataBuffer, _ProcessCursorPosition, _ResponseFrame.ResponseData, 0, 1);
                        _ProcessCursorPosition += 1;
                        _FrameEnum.MoveNext();
                        _FrameState = _FrameEnum.Current;
                        return FrameProcessStatus.More;
                    }
                    return FrameProcessStatus.NotEnoughData;
                case FrameState.DiagnosticsData:
                    if (HasRequiredData(2))
                    {
                        // Two raw bytes.
                        _ResponseFrame.ResponseData = new byte[2];
                        Array.Copy(_DataBuffer, _ProcessCursorPosition, _ResponseFrame.ResponseData, 0, 2);
                        _ProcessCursorPosition += 2;
                        _FrameEnum.MoveNext();
                        _FrameState = _FrameEnum.Current;
                        return FrameProcessStatus.More;

                    }
                    return FrameProcessStatus.NotEnoughData;

                case FrameState.StatusAndCount:
                    if (HasRequiredData(4))
                    {
                        // Four raw bytes, kept together in wire order.
                        _ResponseFrame.ResponseData = new byte[4];
                        Array.Copy(_DataBuffer, _ProcessCursorPosition, _ResponseFrame.ResponseData, 0, 4);
                        _ProcessCursorPosition += 4;
                        _FrameEnum.MoveNext();
                        _FrameState = _FrameEnum.Current;
                        return FrameProcessStatus.More;

                    }
                    return FrameProcessStatus.NotEnoughData;

                case FrameState.ResponseData:
                    if (HasRequiredData(2))
                    {
                        try
                        {
                            // Takes everything received except the last two bytes. For example,
                            // with 20 bytes received and the cursor at 9, 9 bytes are copied.
                            int length = _CurrentPosition - 2 - _ProcessCursorPosition;
                            _ResponseFrame.ResponseData = new byte[length];
                            Array.Copy(_DataBuffer, _ProcessCursorPosition, _ResponseFrame.ResponseData, 0, length);
                            _ProcessCursorPosition += length;
                            _FrameEnum.MoveNext();
                            _FrameState = _FrameEnum.Current;
                            return FrameProcessStatus.More;
                        }
                        catch (Exception ex)
                        {
                            Logger.LogFatal("ModbusTcpChannelMaster::ProcessResponseData",
                                            "ModbusSerialMaster::ProcessResponseData:Exception occurred while unpacking the Response data from the databuffer " + ex.ToString());
                            _ErrorCode = ModbusResponseCodes.Bad;
                            return FrameProcessStatus.Error;
                        }
                    }
                    return FrameProcessStatus.NotEnoughData;

                case FrameState.MeiType:
                    if (HasRequiredData(1))
                    {
                        // The next five states each store one byte in the frame and advance by
                        // one.
                        _ResponseFrame.MeiType = _DataBuffer[_ProcessCursorPosition];
                        _ProcessCursorPosition++;
                        _FrameEnum.MoveNext();
                        _FrameState = _FrameEnum.Current;
                        return FrameProcessStatus.More;
                    }
                    return FrameProcessStatus.NotEnoughData;

                case FrameState.DevId:
                    if (HasRequiredData(1))
                    {
                        _ResponseFrame.DevIdCode = _DataBuffer[_ProcessCursorPosition];
                        _ProcessCursorPosition++;
                        _FrameEnum.MoveNext();
                        _FrameState = _FrameEnum.Current;
                        return FrameProcessStatus.More;
                    }
                    return FrameProcessStatus.NotEnoughData;

                case FrameState.ConformityLevel:
                    if (HasRequiredData(1))
                    {
                        _ResponseFrame.ConfirmityLevel = _DataBuffer[_ProcessCursorPosition];
                        _ProcessCursorPosition++;
                        _FrameEnum.MoveNext();
                        _FrameState = _FrameEnum.Current;
                        return FrameProcessStatus.More;
                    }
                    return FrameProcessStatus.NotEnoughData;

                case FrameState.MoreFollows:
                    if (HasRequiredData(1))
                    {
                        _ResponseFrame.MoreFollows = _DataBuffer[_ProcessCursorPosition];
                        _ProcessCursorPosition++;
                        _FrameEnum.MoveNext();
                        _FrameState = _FrameEnum.Current;
                        return FrameProcessStatus.More;
                    }
                    return FrameProcessStatus.NotEnoughData;

                case FrameState.NextObjectId:
                    if (HasRequiredData(1))
                    {
                        _ResponseFrame.NextObjectId = _DataBuffer[_ProcessCursorPosition];
                        _ProcessCursorPosition++;
                        _FrameEnum.MoveNext();
                        _FrameState = _FrameEnum.Current;
                        return FrameProcessStatus.More;
                    }
                    return FrameProcessStatus.NotEnoughData;

                case FrameState.NumberOfObjects:
                    if (HasRequiredData(1))
                    {
                        _ResponseFrame.NoOfObjects = _DataBuffer[_ProcessCursorPosition];
                        // A zero count leaves the cursor where it is and returns NotEnoughData, so
                        // this state repeats until the timer expires.
                        if (_ResponseFrame.NoOfObjects == 0)
                        {
                            Logger.LogError($"ModbusTcpChannelMaster::ProcessResponseData:Number of object is Zero, returning NotEnoughData");
                            return FrameProcessStatus.NotEnoughData;
                        }
                        _ProcessCursorPosition++;
                        _FrameEnum.MoveNext();
                        _FrameState = _FrameEnum.Current;
                        return FrameProcessStatus.More;
                    }
                    return FrameProcessStatus.NotEnoughData;

                case FrameState.ObjectValues:
                    if (HasRequiredData(2))
                    {
                        _ResponseFrame.DeviceIdentificatinData = new Dictionary<byte, string>();
                        // Every exit for missing or invalid data resets the cursor to this index,
                        // so the next pass parses the whole list again from its first entry.
                        int objectListStart = _ProcessCursorPosition;//in case if we find invalid response we should restore the cursor

                        // Each entry is an id byte, a length byte and that many value bytes.
                        for (int item = 0; item < _ResponseFrame.NoOfObjects; item++)
                        {
                            if (!HasRequiredData(2))
                            {
                                _ProcessCursorPosition = objectListStart;
                                return FrameProcessStatus.NotEnoughData;
                            }

                            // The id and length bytes are consumed before they are checked, and
                            // that is why each failure path restores the cursor.
                            byte objectId = _DataBuffer[_ProcessCursorPosition];
                            _ProcessCursorPosition++;
                            byte objectValueLength = _DataBuffer[_ProcessCursorPosition];
                            _ProcessCursorPosition++;

                            // Object ids must run in order, one apart, from the first id in the reply.
                            // Any other id is treated like incomplete data and waits for the timer.
                            if (!objectId.Equals((byte)(_DataBuffer[objectListStart] + item)))
                            {
                                Logger.LogError($"ModbusTcpChannelMaster::ProcessResponseData:Invalid Object ID found in Response, returning not enough data");
                                _ProcessCursorPosition = objectListStart;
                                return FrameProcessStatus.NotEnoughData;
                            }

                            if (!HasRequiredData(objectValueLength))
                            {
                                Logger.LogError($"ModbusTcpChannelMaster::ProcessResponseData:Response does not match with response data");
                                _ProcessCursorPosition = objectListStart;
                                return FrameProcessStatus.NotEnoughData;
                            }

                            byte[] objectValue = new byte[objectValueLength];
                            Array.Copy(_DataBuffer, _ProcessCursorPosition, objectValue, 0, objectValueLength);
                            _ProcessCursorPosition += objectValueLength;

                            // Each byte becomes the char with the same code, and spaces and NULs
                            // are trimmed from both ends.
                            string objectText = ParseToString(objectValue);
                            Logger.LogInfo($"ModbusTcpChannelMaster::ProcessResponseData:Receive Response - ObjectId {objectId} and Object Value {objectText}");

                            // An id that appears again replaces the earlier text.
                            if (_ResponseFrame.DeviceIdentificatinData.ContainsKey(objectId))
                            {
                                _ResponseFrame.DeviceIdentificatinData[objectId] = objectText;
                            }
                            else
                            {
                                _ResponseFrame.DeviceIdentificatinData.Add(objectId, objectText);
                            }
                        }

                        // ResponseData holds every received byte from index 0, TCP prefix
                        // included, while the cursor stays at the end of the last value for
                        // Respond.
                        _ResponseFrame.ResponseData = new byte[_CurrentPosition];
                        Array.Copy(_DataBuffer, 0, _ResponseFrame.ResponseData, 0, _CurrentPosition);
                        _FrameEnum.MoveNext();
                        // The state is set to Ready directly instead of taking the enumerator's
                        // next value, and Respond accepts Ready as a finished frame.
                        _FrameState = FrameState.Ready;
                        return FrameProcessStatus.Completed;
                    }
                    return FrameProcessStatus.NotEnoughData;

                case FrameState.Exception:
                    if (HasRequiredData(1))
                    {
                        // This state consumes no bytes. The code comes from the fixed offsets in
                        // GetResponseCode and not from the cursor.
                        _ResponseFrame.DataCount = 1;
                        _ResponseFrame.IsErrorFrame = true;
                        _ResponseFrame.ErrorCode = GetResponseCode(_DataBuffer);
                        // The exception code becomes the status passed to the caller.
                        _ErrorCode = (ModbusResponseCodes)_ResponseFrame.ErrorCode;
                        _FrameEnum.MoveNext();
                        _FrameState = _FrameEnum.Current;
                        return FrameProcessStatus.More;
                    }
                    return FrameProcessStatus.NotEnoughData;
                case FrameState.FifoByteCount:
                    if (HasRequiredData(2))
                    {
                        // Two bytes big-endian, read as a signed short. A count with the top bit
                        // set is negative and rejected.
                        short fifoByteCount = (short)((_DataBuffer[_ProcessCursorPosition] << 8) + _DataBuffer[_ProcessCursorPosition + 1]);
                        if (fifoByteCount < 0)
                        {
                            Logger.LogError($"ModbusTcpChannelMaster::ProcessResponseData:Invalid FIFO byte count {fifoByteCount}");
                            _ErrorCode = ModbusResponseCodes.Bad;
                            return FrameProcessStatus.Error;
                        }

                        // The whole FIFO must be present, the two count bytes plus the count. For
                        // example, 00 06 needs 8 bytes from the cursor.
                        if (!HasRequiredData(2 + fifoByteCount))
                        {
                            return FrameProcessStatus.NotEnoughData;
                        }

                        _ResponseFrame.FifoByteCount = fifoByteCount;
                        // The two increments step past the count bytes to the first FIFO byte.
                        _ProcessCursorPosition++;
                        _ResponseFrame.ResponseData = new byte[_ResponseFrame.FifoByteCount];
                        _ProcessCursorPosition++;
                        Array.Copy(_DataBuffer, _ProcessCursorPosition, _ResponseFrame.ResponseData, 0, _ResponseFrame.FifoByteCount);
                        _ProcessCursorPosition += _ResponseFrame.FifoByteCount;

                        _FrameEnum.MoveNext();
                        _FrameState = _FrameEnum.Current;
                        return FrameProcessStatus.More;
                    }
                    return FrameProcessStatus.NotEnoughData;

                case FrameState.Complete:
                    // Complete returns Completed without consuming bytes.
                    return FrameProcessStatus.Completed;

                default:
                    break;
            }

            // Reached by states that break out of the switch. The exception is caught by the
            // Receive handler, which ends the request with BadCommunicationError.
            throw new Exception();
        }

        /// <summary>
        /// Cancelling the request
        /// </summary>
        private void CancelRequest()
        {
            // The request in flight gets a null-data response, but the worker is not told and
            // keeps handling that request.
            if (_CurrentRequest != null)
            {
                var asyncResult = _CurrentRequest.AsyncResult as AsyncOperation<ModbusResponse>;
                if (asyncResult != null)
                {
                    var response = new ModbusResponse();
                    response.Data = null;
                    asyncResult.Complete(response);
                }
            }

            // The queue is drained one request at a time through the locked GetNextRequest. If the
            // worker empties the queue first, the null return stops the drain.
            while (_RequestQueue != null && _RequestQueue.Count > 0)
            {
                var request = GetNextRequest();
                if (request == null)
                {
                    Logger.LogInfo("ModbusTcpChannelMaster::CancelRequest:Unable to get the request from the request queue");
                    return;
                }

                var asyncResult = request.AsyncResult as AsyncOperation<ModbusResponse>;
                if (asyncResult != null)
                {
                    var response = new ModbusResponse();
                    response.Data = null;
                    asyncResult.Complete(response);
                }
            }
        }

        /// <summary>
        /// Verify data is coil status on
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private bool IsCoilOn(byte[] data)
        {
            // True only for COIL_ON followed by COIL_OFF; any other pair counts as off.
            return (data[0] == ModbusConstants.COIL_ON && data[1] == ModbusConstants.COIL_OFF);
        }

        /// <summary>
        /// Combines count bytes big-endian into an int. For example, 01 2C gives 0x012C, which is
        /// 300. Bad arguments are logged and give 0, which callers cannot tell apart from a real
        /// zero.
        /// </summary>
        private int ConvertRtuToInt(byte[] buffer, int index, int count)
        {
            int result = 0;
            if (buffer == null || buffer.Length == 0)
            {
                Logger.LogError($"ModbusTcpChannelMaster::ConvertRtuToInt:Buffer should not be empty");
                return result;
            }

            if (index < 0 || buffer.Length <= index)
            {
                Logger.LogError(string.Format("ModbusTcpChannelMaster::ConvertRtuToInt:Index out of range {0}", index));
                return result;
            }

            if (count < 0 || count > buffer.Length)
            {
                Logger.LogError($"ModbusTcpChannelMaster::ConvertRtuToInt:buffer insufficient count => {count}");
                return result;
            }

            if (index + count > buffer.Length)
            {
                Logger.LogError(string.Format("ModbusSerialMaster::ConvertRtuToInt:Insufficient memory {0}", index));
                return result;
            }

            for (int i = 0; i < count; ++i)
            {
                // Each step shifts the result left one byte and ORs in the next byte.
                result <<= 8;
                result |= buffer[index + i] & 0xFF;
            }

            return result;
        }

        /// <summary>
        /// Parse Byte Array to String
        /// </summary>
        /// <param name="bufferData"></param>
        /// <returns></returns>
        private string ParseToString(byte[] bufferData)
        {
            char[] chars = new char[bufferData.Length];
            for (int index = 0; index < bufferData.Length; index++)
            {
                chars[index] = (char)bufferData[index];
            }

            string result = new string(chars);
            return result.Trim(new char[] { ' ', '\0' });
        }
        #endregion

        #region IDisposable Implementation
        /// <summary>
        /// Method to dispose of the current instance
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Method invoked by Dispose to release the resources
        /// </summary>
        /// <param name="isDisposable"></param>
        protected virtual void Dispose(bool isDisposable)
        {
            // Only the true path releases anything, and the public Dispose always passes true.
            if (isDisposable)
            {
                // The worker stops at its next loop check; this call does not wait for it.
                _StopMaster = true;
                // Callers of the current request and of every queued request get null data.
                CancelRequest();

                _Timer.Stop();
                // Anything left after CancelRequest drained the queue is dropped here without a
                // response.
                _RequestQueue.Clear();

                try
                {
                    if (_SocketMap != null)
                    {
                        foreach (var item in _SocketMap)
                        {
                            // Every client in the map is disposed, whichever caller connected it.
                            if (item.Value != null)
                                item.Value.Dispose();
                        }
                        lock (_RequestQueueLock) _SocketMap.Clear();
                        // With the map set to null, this instance cannot make or look up
                        // connections any more.
                        _SocketMap = null;
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogError("Exception captured while Modbus tcp channel closing :: " + ex.ToString());
                }
                // The buffer is released last, after the stop flag is set and the clients are
                // gone.
                _DataBuffer = null;
            }
        }
        #endregion
    }
}
