/*
 * Drives a Modbus RTU master over a serial port. Callers hand request bytes to Transfer, which
 * queues them and returns an awaitable operation, while a background thread started by Open takes
 * one request at a time, writes it and parses the reply. The worker loop in ProcessRequests moves
 * each request through send, receive, retry and complete states. ProcessResponseData walks a field
 * sequence chosen by the reply's function code, reading from a shared buffer with a write position
 * and a parse cursor, and Respond copies the parsed frame out and completes the operation with a
 * status code. Close stops the loop and completes the current and queued operations, and an Open
 * after Close waits for the old worker to exit first.
 */
#region Using directives
using Velledex.Modbus.Common.Logger;
using Velledex.ModbusRTU.Driver.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Threading;
#endregion

namespace Velledex.ModbusRTU.Driver
{
    public class ModbusSerialChannelMaster :  IDisposable
	{
        #region Private Fields
        /// <summary>
        /// Upper bound on the bytes one reply may occupy; ReadIntoBuffer stops filling at this size
        /// and the FIFO parser rejects counts that would run past it.
        /// </summary>
        private static readonly int _maxBuffSize = 1024;
        
        private SerialPort _SerialPort;
        /// <summary>
        /// Yields the expected field states of the reply in order; it is replaced first by the
        /// generic start sequence and then by the sequence for the received function code.
        /// </summary>
        private System.Collections.Generic.IEnumerator<FrameState> _FrameEnum;
        /// <summary>
        /// Pending requests in arrival order, shared between callers of Transfer and the worker
        /// thread; adding, taking and removing go through _RequestQueueLock.
        /// </summary>
        private readonly Queue<ModbusRequest> _RequestQueue;
		private readonly object _RequestQueueLock;
        /// <summary>
        /// Signalled by the worker thread when its loop ends after the stop flag is set; created in
        /// Open.
        /// </summary>
        private AutoResetEvent _MainThreadCloseEvent;
		/// <summary>
		/// Parser state for the reply being read; Send sets it to None so the next parse restarts
		/// from the start sequence, and Ready marks a fully parsed frame for Respond.
		/// </summary>
		private FrameState _FrameState;
		/// <summary>
		/// Index one past the last byte received into _DataBuffer for the current attempt.
		/// </summary>
		private int _CurrentPosition;
		/// <summary>
		/// Index of the next byte the parser has not yet consumed; the states that move it check
		/// HasRequiredData first, so it stays at or below _CurrentPosition.
		/// </summary>
		private int _ProcessCursorPosition;
		private byte[] _DataBuffer;
		/// <summary>
		/// Offset of the slave address byte of the reply; the CRC range and the bytes handed back
		/// by Respond are measured from here.
		/// </summary>
		private int _FrameStart;
        /// <summary>
        /// Worker-loop state stepped through None, Ready, Send, Receive, Retry and Completed in
        /// ProcessRequests.
        /// </summary>
        private RequestState _SendState;
        /// <summary>
        /// Measures the response window started at each send; when it expires during Receive the
        /// request goes to Retry.
        /// </summary>
        private readonly HiPerfTimer _Timer = new HiPerfTimer(); 
        /// <summary>
        /// Maximum number of resends after the first send; overwritten by Open.
        /// </summary>
        private int _RetryCount = 3;
        /// <summary>
        /// Value passed to the timer at each send, taken from Open's responseTimeout and logged
        /// there as the timeout.
        /// </summary>
        private int _ResponseTimeout = 100;
        /// <summary>
        /// Status given to the caller: 0 for success, -1 for a local failure, or the exception code
        /// from a Modbus exception reply.
        /// </summary>
        private int _ErrorCode;
        /// <summary>
        /// Fields of the reply being parsed; recreated at each send.
        /// </summary>
        private ModbusFrame _ResponseFrame;
        /// <summary>
        /// Set by Close to end the worker loop; cleared by Open.
        /// </summary>
        private bool _StopMaster = false;
        /// <summary>
        /// Request held by the worker from dequeue until Completed responds to it; CancelRequest in
        /// Close also completes it.
        /// </summary>
        private ModbusRequest _CurrentRequest;
        /// <summary>
        /// Thread running ProcessRequests; Open joins it before starting a new one after Close.
        /// </summary>
        private Thread _WorkerThread;
        #endregion

        #region Constructor
        /// <summary>
        /// Allocates the queue, its lock and the receive buffer; the port and the worker thread are
        /// created later by Open.
        /// </summary>
        public ModbusSerialChannelMaster()
		{
			_RequestQueue = new Queue<ModbusRequest>();
            _RequestQueueLock = new Object();
			_DataBuffer = new byte[_maxBuffSize];
		}
        #endregion

        #region Events
        /// <summary>
        /// Raised on the worker thread when writing a request throws an IOException, after that
        /// request's operation has been completed.
        /// </summary>
        public event IoExceptionDelegate IoException;
        #endregion
        /// <summary>
        ///     Opens the serial port.
        /// </summary>
        public bool Open(byte comPort, int baudRate, Parity parity, StopBits stopBits,int responseTimeout = 100, int retryCount = 2)
        {
            // Stays false when opening fails; becomes true when the port opens or was already
            // open.
            bool retVal = false;
            // A worker stopped by Close is allowed to finish before the stop flag is cleared.
            if (_StopMaster && _WorkerThread != null && _WorkerThread != Thread.CurrentThread)
            {
                // Waits for the previous worker to see the stop flag and exit, so the old and new
                // worker do not run together on the same buffer and queue. The current-thread
                // check keeps a thread from joining itself.
                _WorkerThread.Join();
            }
            // Cleared before the port check so the next worker loop can run; if the port is
            // already open, no new thread is started and true is returned.
            _StopMaster = false;
            if (_SerialPort != null)
            {
                // An already open port keeps its settings and existing worker; the new arguments,
                // including timeout and retry count, are not applied.
                if (_SerialPort.IsOpen)
                {
                    retVal = true;
                    return retVal;
                }
            }
            else
            {
                // First call, or the port was disposed and nulled by Close or by a failed Open.
                _SerialPort = new SerialPort();
            }
            // Create and configure serial port object.
            _SerialPort.PortName  = string.Format("Com{0}",comPort);
            // The port name is built from comPort, so comPort 3 gives Com3. Framing is fixed at 8
            // data bits with the given parity and stop bits.
            _SerialPort.BaudRate = baudRate;
            _SerialPort.Parity = parity;
            _SerialPort.StopBits = stopBits;
            _SerialPort.DataBits = 8;
            // DTR and RTS are asserted and no flow control is used, so the control lines stay at
            // fixed levels for the whole session.
            _SerialPort.DtrEnable = true;
            _SerialPort.RtsEnable = true;
            // Mono's SerialPort does not implement DiscardNull (its setter throws); it never
            // discards nulls, which is the value set here.
            if (Type.GetType("Mono.Runtime") == null)
            {
                _SerialPort.DiscardNull = false;
            }
            _SerialPort.Handshake = Handshake.None;
            // Stored for the worker thread: each send starts the timer with _ResponseTimeout, and
            // the Retry state compares each request's count against _RetryCount.
            _ResponseTimeout = responseTimeout;
            _RetryCount = retryCount;

            Logger.LogInfo(string.Format("ModbusSerialMaster::OpenComPort:Opening Modbus serial port {0}", comPort));
            Logger.LogInfo(string.Format("ModbusSerialMaster::OpenComPort:Configured Serial Port timeout => {0}", responseTimeout));
            try
            {
                // Open serial port
                _SerialPort.Open();
                Logger.LogInfo(string.Format("ModbusSerialMaster::OpenComPort:Modbus Serial port {0} opened successfully",_SerialPort.PortName));
                // The worker is started only when the port reports open; it polls the port by
                // reading only what BytesToRead reports.
                if (_SerialPort.IsOpen == true)
				{
                    retVal = true;

                    // A background thread does not keep the process alive; the name is a fresh
                    // GUID, so each worker gets its own name.
                    Thread processRequest = new Thread(ProcessRequests)
                    {
                        IsBackground = true,
                        Name = System.Guid.NewGuid().ToString()
                    };
                    _WorkerThread = processRequest;

                    processRequest.Start();                    
				}
                // Created after the worker starts; ProcessRequests checks it for null before
                // setting it when its loop ends.
                _MainThreadCloseEvent = new AutoResetEvent(false);
            }
            catch (UnauthorizedAccessException accessException)
            {
                string errMessage = String.Format("Couldn't open Modbus Serial port {0}.", _SerialPort.PortName);
                errMessage += "\r\nPort Attributes: \r\n";
                errMessage += "\r\n";
                errMessage += accessException.Message;
                Logger.LogError("ModbusSerialMaster:OpenComPort:Exception occurred while initializing serial port " + errMessage);
                // On failure the port object is disposed and nulled so the next Open builds a new
                // one, and false is returned.
                _SerialPort.Dispose();
                _SerialPort = null;
            }
            catch (IOException IOException)
            {
                // An IOException here means the named port is missing or in a state that cannot be
                // opened.
                string msg = String.Format("Port {0} is in invalid state/doesn't exist.", _SerialPort.PortName);
                string errMessage = IOException.Message;
                Logger.LogError("ModbusSerialMaster:OpenComPort:Exception occurred while initializing serial port " + msg + errMessage);
                _SerialPort.Dispose();
                _SerialPort = null;
            }
            catch (Exception e)
            {
                // Any other failure takes the same cleanup, with an extra fatal log entry.
                Logger.LogError("Failed to Open Modbus serial port " + _SerialPort.PortName + " " + e.Message);
                Logger.LogFatal("ModbusSerialMaster:OpenComPort", $"Exception occurred  while opening the serial port{e.Message}");
                retVal = false;
                _SerialPort.Dispose();
                _SerialPort = null;
            }
            return retVal;
        }
        
        /// <summary>
        ///     Close the serial port.
        /// </summary>
        public bool Close()
        {
            // Returns true unless closing throws; the stop flag is set first so the worker leaves
            // its loop on its next pass.
            bool retVal = false;
            try
            {
                _StopMaster = true;
                if (_SerialPort != null)
                {
                    Logger.LogInfo($"ModbusSerialMaster:Close():SerialPort.BytesToRead => {_SerialPort?.BytesToRead}");
                    // Pending operations are completed before the port closes, so callers waiting
                    // on Transfer results are released; the worker thread is not joined here.
                    CancelRequest();
                    // Discarding both buffers drops partly received replies and unsent request
                    // bytes before closing.
                    _SerialPort.DiscardInBuffer();
                    _SerialPort.DiscardOutBuffer();
                    _SerialPort.Close();
                    Logger.LogInfo($"ModbusSerialMaster:Close(): {_SerialPort.PortName} is closed successfully");
                    _SerialPort.Dispose();
                    // Nulling the port lets the next Open create a fresh SerialPort.
                    _SerialPort = null;
                }
                retVal = true;
            }
            catch (Exception ex)
            {
                Logger.LogFatal("ModbusSerialMaster:Close():", $"Exception occurred while closing the serial port{ex.Message}");
            }

            return retVal;
        }

        /// <summary>
        /// Queues the request bytes for the worker thread and returns at once; the returned
        /// operation completes with a ModbusResponse whose Data holds the reply frame and whose
        /// StatusCode holds the error code.
        /// </summary>
        public IAsyncResult Transfer(Guid transactionId, byte[] requestData)
        {
            // Nothing is queued for null or empty data and null is returned, so callers must check
            // before waiting.
            if (requestData == null || requestData.Length == 0)
            {
                Logger.LogError("ModbusSerialMaster::Transfer(byte[] requestData, out ModbusFrame responseFrame): requestData Argument is null");
                return null;
            }
            ModbusRequest request = new ModbusRequest(transactionId, requestData);
            // The operation is attached to the request so the worker can complete it from Respond
            // or from its error paths.
            AsyncOperation<ModbusResponse> operation = new AsyncOperation<ModbusResponse>(null, null);
            request.AsyncResult = operation;
            // The worker picks it up in its Ready state, after every request queued before it.
            AddRequest(request);
            return operation;
        }

        /// <summary>
        /// Nothing happens when the queue is empty or holds no request with this id; a matching
        /// request is completed at once without ever being sent.
        /// </summary>
        public void CancelTransfer(Guid transactionId)
        {
            if (_RequestQueue != null && _RequestQueue.Count > 0)
            {
                // Only a request still in the queue can be cancelled here. It is removed from the
                // queue and completed with null Data.
                AsyncOperation<ModbusResponse> asyncOperation = RemoveRequest(transactionId)?.AsyncResult as AsyncOperation<ModbusResponse>;
                if (asyncOperation != null)
                {
                    // StatusCode is not set here, unlike Respond, which sets it from the worker's
                    // error code.
                    ModbusResponse modbusResponse = new ModbusResponse();
                    modbusResponse.Data = null;
                    asyncOperation.Complete(modbusResponse);
                }
            }
        }

		/// <summary>
		/// Reads the exception code from the first three bytes of the buffer: the first byte is
		/// skipped, and if the second byte has its high bit set the third byte is returned.
		/// Example: bytes 01 83 02 give 2, while 01 03 followed by data gives 0.
		/// </summary>
		private byte GetResponseCode(byte[] buffer)
		{
			byte errorCode = 0;
			// A null buffer yields 0, the same value as a normal reply.
			if (buffer == null)
			{
                Logger.LogError("ModbusSerialMaster::GetErrorCode:Response data buffer is empty");
				return errorCode;
			}

			using(MemoryStream memoryStream = new MemoryStream(buffer))
			{
				memoryStream.ReadByte();
				
				int data = memoryStream.ReadByte();
				if ((data & 0x80) == 0x80)
					errorCode = (byte)memoryStream.ReadByte();
			}
			return errorCode;
		}

        /// <summary>
        /// Called from Transfer on caller threads; the lock orders it with the worker's dequeue and
        /// with removals.
        /// </summary>
        private void AddRequest(ModbusRequest request)
        {
            lock (_RequestQueueLock)
            {
                _RequestQueue.Enqueue(request);
            }
        }

        /// <summary>
        /// Takes the oldest request, or null when the queue is empty; the worker polls this in its
        /// Ready state.
        /// </summary>
        private ModbusRequest GetNextRequest()
        {
            ModbusRequest request = null;
            lock (_RequestQueueLock)
            {
                if (_RequestQueue.Count <= 0)
                {
                    return null;
                }

                if (_RequestQueue.Count > 0)
                {
                    request = _RequestQueue.Dequeue();
                }
            }
            return request;
        }

        /// <summary>
        /// Finds the first queued request with the given id without removing it; null when the
        /// queue is empty or no id matches.
        /// </summary>
        private ModbusRequest GetRequest(Guid transactionId)
        {
            ModbusRequest request = null;
            lock (_RequestQueueLock)
            {
                if (_RequestQueue.Count <= 0)
                {
                    return null;
                }

                if (_RequestQueue.Count > 0)
                {
                    foreach (ModbusRequest req in _RequestQueue)
                    {
                        if (req != null && req.TransactionId == transactionId)
                        {
                            request = req;
                            break;
                        }
                    }
                }
            }
            return request;
        }

        /// <summary>
        /// Rotates the whole queue once under the lock: each request is dequeued and put back,
        /// except the first one matching the id, which is kept out and returned. Example: queue A,
        /// B, C with B's id leaves A, C in the same order and returns B; a later request with the
        /// same id stays queued.
        /// </summary>
        private ModbusRequest RemoveRequest(Guid transactionId)
        {
            ModbusRequest request = null;
            lock (_RequestQueueLock)
            {
                int count = _RequestQueue.Count;
                // The count is taken before the loop so re-enqueued requests are not visited
                // twice.
                for (int i = 0; i < count; i++)
                {
                    ModbusRequest req = _RequestQueue.Dequeue();
                    if (request == null && req != null && req.TransactionId == transactionId)
                    {
                        request = req;
                    }
                    else
                    {
                        _RequestQueue.Enqueue(req);
                    }
                }
            }
            return request;
        }

        /// <summary>
        /// Clears the buffer and indexes and resets the parser before writing, so bytes from an
        /// earlier attempt are not mixed into this reply; bytes still waiting in the port are not
        /// discarded and are read into this reply.
        /// </summary>
        private void Send()
        {
            Reset();
            _FrameState = FrameState.None;
			if(_CurrentRequest != null)
			{
                byte[] data = _CurrentRequest.Data;
                Logger.LogInfo($"ModbusSerialMaster::Send:Request Data  =>{BitConverter.ToString(data)}");
				if (data != null)
				{					
					// The whole request is written in one call; the caller started the response
					// window just before.
					_SerialPort.Write(data, 0, data.Length);
				}
			}
        }
        /// <summary>
		/// Resets all flags, buffers and counters
		/// </summary>
		void Reset()
		{
			// Reset reception and process indexes
			_CurrentPosition = 0;
			_ProcessCursorPosition = 0;
			// With all three indexes at 0 the next reply is stored and parsed from offset 0, which
			// GetResponseCode and the ObjectValues copy rely on.
			_FrameStart = 0;

			// Reset transmission buffer
			for (int counter = 0; counter < _DataBuffer.Length; counter++)
				_DataBuffer[counter] = 0;
		}

        /// <summary>
        /// Worker thread body: one request at a time goes through None, Ready, Send, Receive,
        /// optional Retry and Completed, polling the port without blocking reads. The loop ends
        /// only when _StopMaster is set; exceptions inside a pass are caught, complete the current
        /// request and start over at None.
        /// </summary>
        private void ProcessRequests()
		{
            // Set at each send, so the time logged in Completed counts from the latest attempt.
            DateTime processStartTime = DateTime.MinValue;
            try
            {
                // Bytes already waiting when the worker starts are read and then dropped by the
                // Reset below, so stale input is not taken as part of the first reply.
                if (_SerialPort != null)
                {
                    int availableBytes = _SerialPort.BytesToRead;
                    if (availableBytes > 0)
                    {
                        ReadIntoBuffer(availableBytes);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.LogFatal("ModbusSerialMaster::ProcessRequest():Exception occurred while reading data from serial port", e.Message);
            }
            Reset();

            while (!_StopMaster)
			{
                try
                {
                    switch (_SendState)
                    {
                        case RequestState.None:
                            // None clears the error code so each request starts with status 0.
                            _SendState = RequestState.Ready;
                            _ErrorCode = 0;
                            break;
                        case RequestState.Ready:
                            // Requests are handled one at a time in queue order; the next is not
                            // taken until the current one reaches Completed and passes through
                            // None.
                            _CurrentRequest = GetNextRequest();
                            if (_CurrentRequest != null)
                            {
                                _SendState = RequestState.Send;
                            }
                            else
                            {
                                // Sleeps 1 ms when idle so the loop does not spin on an empty
                                // queue.
                                Thread.Sleep(1);
                            }
                            break;
                        case RequestState.Send:
                            try
                            {
                                // The timer starts before the write, so the response window
                                // includes the time taken to send the request.
                                _Timer.Start(_ResponseTimeout);
                                //Record the start time of the request
                                processStartTime = DateTime.Now;
                                Send();
                                // A fresh frame object per attempt keeps fields from a refused or
                                // timed-out reply out of the retry.
                                _ResponseFrame = new ModbusFrame();
                                _SendState = RequestState.Receive;

                                
                            }
                            catch (IOException e)
                            {
                                Logger.LogFatal("MobdusSerialMaster::ProcessRequest()", $"Failed to process the transaction, exeception occurred {e}");
                                // A write failure goes straight to Completed without retrying: the
                                // operation is completed here, the error code set to -1 and
                                // IoException raised, and Completed then calls Respond as well.
                                _SendState = RequestState.Completed;
                                if (_CurrentRequest != null)
                                {
                                    AsyncOperation asyncOperation = _CurrentRequest.AsyncResult as AsyncOperation;
                                    if (asyncOperation != null)
                                    {
                                        asyncOperation.Complete();
                                        _ErrorCode = -1;
                                    }
                                }
                                IoException?.Invoke();
                            }
                            catch (Exception)
                            {
                                // Any other send failure is rethrown as InvalidOperationException,
                                // which the outer catch turns into a completion with error -1 and
                                // a return to None.
                                _SendState = RequestState.Completed;
                                throw new InvalidOperationException("Communication Error");
                            }
                            break;
                        case RequestState.Receive:
                            // While the window is open, each pass reads whatever has arrived and
                            // runs the parser; when it closes without a complete frame the request
                            // goes to Retry.
                            if (_Timer.IsExpired == false)
                            {
                                try
                                {
                                    int availableBytes = _SerialPort.BytesToRead;
                                    if (availableBytes > 0)
                                    {
                                        // Bytes are appended after those already received for this
                                        // attempt, so a reply may arrive over several passes.
                                        int bytesRead = ReadIntoBuffer(availableBytes);
                                        Logger.LogFatal("ModbusSerialMaster::ProcessRequest", $"Total bytes read from the device {_CurrentPosition}");
                                        FrameProcessStatus status = FrameProcessStatus.None;

                                        // The parser is called repeatedly because each call
                                        // handles one field state, and More means a field was
                                        // consumed. On NotEnoughData more bytes are read if the
                                        // port has them; otherwise the loop is left and parsing
                                        // resumes on the next pass with cursor and state kept.
                                        do
                                        {
                                            status = ProcessResponseData();
                                            if (status == FrameProcessStatus.NotEnoughData)
                                            {
                                                Logger.LogError("ModbusSerialMaster::ProcessRequest:Not enough the reading the available bytes again");
                                                availableBytes = _SerialPort.BytesToRead;
                                                // Also stops when the buffer is full, since
                                                // ReadIntoBuffer could add nothing and the parser
                                                // would see the same data again.
                                                if (availableBytes <= 0 || _CurrentPosition >= _DataBuffer.Length)
                                                {
                                                    break;
                                                }
                                                bytesRead = ReadIntoBuffer(availableBytes);
                                                Logger.LogError($"ModbusSerialMaster::ProcessRequest:Total bytes read from the device {_CurrentPosition}");
                                            }
                                        }
                                        while (status != FrameProcessStatus.Error && status != FrameProcessStatus.Completed && status != FrameProcessStatus.Retry);

                                        // If the loop was left on NotEnoughData, _SendState stays
                                        // Receive and the next pass continues the same frame.
                                        if (status == FrameProcessStatus.Completed)
                                        {
                                            _SendState = RequestState.Completed;
                                        }

                                        // A refused reply is sent again at once, within the retry limit.
                                        if (status == FrameProcessStatus.Retry || status == FrameProcessStatus.Error)
                                        {
                                            // Error here covers a function-code mismatch, a CRC
                                            // mismatch or a parse failure; all are resent like a
                                            // busy reply.
                                            _SendState = RequestState.Retry;
                                        }

                                        // Logs the first bytes of the buffer, as many as the last
                                        // read reported, capped at the buffer size; for a reply
                                        // read in one piece that is the whole reply.
                                        int loggedBytes = Math.Min(availableBytes, _DataBuffer.Length);
                                        byte[] receiveData = new byte[loggedBytes];
                                        Array.Copy(_DataBuffer, receiveData, loggedBytes);
                                        Logger.LogInfo($"ModbusSerialMaster::ProcessRequest:Response Received from Serial Port => {BitConverter.ToString(receiveData)}");
                                    }
                                    else
                                    {
                                        Thread.Sleep(1);
                                    }

                                }
                                catch (Exception ex)
                                {
                                    // A read or parse exception ends the request with error -1;
                                    // the rethrown InvalidOperationException is handled by the
                                    // outer catch, which resets the state to None, so Respond is
                                    // not called on this path.
                                    Logger.Exception("Exception occurred while reading data from serial port " + ex.Message,ex);
                                    _SendState = RequestState.Completed;
                                    _ErrorCode = -1;
                                    throw new InvalidOperationException("Error while reading from serial port");
                                }                                
                            }
                            else
                            {
                                // Timeout with no complete frame, including one cut short by
                                // NotEnoughData, goes to Retry.
                                _SendState = RequestState.Retry;
                            }
                            break;
                        case RequestState.Retry:
                            // RetryCount counts resends of this request. With _RetryCount 2 the
                            // request is sent up to three times: at counts 0 and 1 it goes back to
                            // Send, and at 2 it completes with error -1.
                            if (_CurrentRequest.RetryCount < _RetryCount)
                            {
                                Logger.LogInfo($"ModbusSerialMaster::ProcessRequest:Retry Count for the current request => {_RetryCount}");
                                _CurrentRequest.RetryCount++;
                                _ErrorCode = 0;
                                // Back to Send, which resets the buffer and parser before writing
                                // the same bytes again.
                                _SendState = RequestState.Send;
                            }
                            else
                            {
                                Logger.LogInfo($"MobdusSerialMaster::ProcessRequest():Retry count for the request {_CurrentRequest.ToString()} is exceeded");
                                _ErrorCode = -1;
                                _SendState = RequestState.Completed;
                            }
                            break;
                        case RequestState.Completed:
                            // Elapsed time counts from the latest send, not from when the request
                            // was queued.
                            double responseTimeDiff = (DateTime.Now - processStartTime).TotalMilliseconds;
                            Logger.LogInfo($"MobdusSerialMaster::ProcessRequest(): Time taken for executing the request {_CurrentRequest.ToString()} => {responseTimeDiff} msec");
                            Respond();
                            // None then clears the error code before the next request is taken.
                            _SendState = RequestState.None;
                            break;
                    }
                }
                catch (Exception e)
                {
                    // Any exception escaping a state lands here: the machine restarts at None, so
                    // Respond is not called and the request is completed without a response and
                    // with error -1.
                    Logger.LogFatal("ModbusSerialMaster::Run", $"Error while processing the request {_CurrentRequest.ToString()} => {e.Message}");
                    _SendState = RequestState.None;
                    if (_CurrentRequest != null)
                    {
                        AsyncOperation asyncOperation = _CurrentRequest.AsyncResult as AsyncOperation;
                        if (asyncOperation != null)
                        {
                            asyncOperation.Complete();
                            _ErrorCode = -1;
                        }
                    }
                }
            }
            // Lets a waiter know the loop has ended after Close set the stop flag.
            if (_MainThreadCloseEvent != null)
            {
                _MainThreadCloseEvent.Set();
            }
        }

		/// <summary>
		/// Completes the current request's operation with the reply and _ErrorCode. Data is the raw
		/// frame from the slave address through the last consumed byte, including the CRC when it
		/// was checked, and null when the frame never reached Ready.
		/// </summary>
		private void Respond()
		{
            // The cast succeeds for operations created by Transfer; any other kind of operation
            // gets no response here.
            AsyncOperation<ModbusResponse> asyncOperationResult = _CurrentRequest.AsyncResult as AsyncOperation<ModbusResponse>;
			byte[] response = null;

			if (_FrameState == FrameState.Ready)
			{
				// Example: a read reply 01 03 02 00 0A followed by two CRC bytes, with _FrameStart
				// 0 and the cursor after the CRC at 7, gives a 7-byte response.
				int responseLength = _ProcessCursorPosition - _FrameStart;
				// A short normal frame is only logged; its bytes are still returned.
				if (responseLength < 5 && !_ResponseFrame.IsErrorFrame)
				{
                    Logger.LogError("ModbusSerialMaster::Respond:Couldn't read complete data...");
                }

				if (asyncOperationResult != null)
				{
					// Copied out of the shared buffer because the next Send clears it.
					response = new byte[responseLength];
					Array.Copy(_DataBuffer, _FrameStart, response, 0, responseLength);
				}				
			}

			// When the frame is not Ready, the caller still gets a response, with null Data and
			// the current error code.
			if (asyncOperationResult != null)
			{
                ModbusResponse modbusResponse = new ModbusResponse
                {
                    Data = response,
                    StatusCode = _ErrorCode
                };
                asyncOperationResult.Complete(modbusResponse);
            }           
		}

		/// <summary>
		/// True when at least reqBytes unread bytes lie between the cursor and the end of received
		/// data. Example: cursor 3 and _CurrentPosition 5 give true for 2 and false for 3.
		/// </summary>
		private bool HasRequiredData(int reqBytes)
		{
			return (_CurrentPosition - (_ProcessCursorPosition + reqBytes) >= 0);
		}

        /// <summary>
        /// Appends up to availableBytes at _CurrentPosition, clamped to the room left in the
        /// buffer, and returns 0 without reading when the buffer is full.
        /// </summary>
        private int ReadIntoBuffer(int availableBytes)
        {
            int count = Math.Min(availableBytes, _DataBuffer.Length - _CurrentPosition);
            if (count <= 0)
            {
                return 0;
            }
            // Read may return fewer bytes than asked, so _CurrentPosition advances by the count
            // actually read.
            int bytesRead = _SerialPort.Read(_DataBuffer, _CurrentPosition, count);
            _CurrentPosition += bytesRead;
            return bytesRead;
        }

		/// <summary>
		/// Advances the reply parser by one field state and reports More when a field was consumed,
		/// NotEnoughData when its bytes have not all arrived, Completed when a whole frame checked
		/// out, and Error or Retry for a rejected frame. The order of states comes from _FrameEnum,
		/// so each case reads its field, moves the cursor and steps to the next state.
		/// </summary>
		private FrameProcessStatus ProcessResponseData()
		{
			FrameProcessStatus status = FrameProcessStatus.More;
			switch (_FrameState)
			{
				// None consumes no bytes; it only loads the generic start sequence so the next
				// call reads the slave address.
				case FrameState.None:
					//Ignore the data in the buffer untill the Slave address
					_FrameEnum = ModbusFrameStateMap.GetEnumerator(ModbusFrameStateMap.GenericRtuStartPattern);
					// MoveNext then Current gives the first state of the new sequence; every case
					// repeats this pair to step on.
					_FrameEnum.MoveNext();
					_FrameState = _FrameEnum.Current;
					break;
				case FrameState.SlaveAddress:
					if (HasRequiredData(1))
					{
						// Marks where the frame begins, for the CRC range and for the bytes
						// returned by Respond.
						_FrameStart = _ProcessCursorPosition;
						_ResponseFrame.SlaveAddress = _DataBuffer[_ProcessCursorPosition];
						_ProcessCursorPosition += 1;
						_FrameEnum.MoveNext();
						_FrameState = _FrameEnum.Current;
					}
					else
					{
						status = FrameProcessStatus.NotEnoughData;
					}
					break;
				case FrameState.FunctionCode:
					if (HasRequiredData(1))
					{
						byte functioncode = _DataBuffer[_ProcessCursorPosition];
						_ResponseFrame.FunctionCode = functioncode;
						_ProcessCursorPosition += 1;
                        try
                        {
                            // The rest of the field sequence depends on the function code; if the
                            // map throws NotImplementedException for this code, the frame fails
                            // with Error and error -1.
                            _FrameEnum = ModbusFrameStateMap.GetEnumerator(functioncode);
                        }
                        catch (NotImplementedException nex)
                        {
                            Logger.Exception($"ModbusSerialMaster::ProcessResponseData:Exception occurs parsing function code {nex.Message}", nex);
                            _ErrorCode = -1;
                            status = FrameProcessStatus.Error;
                            // This break leaves the switch with the state still at FunctionCode
                            // and Error returned.
                            break;
                        }
						_FrameEnum.MoveNext();
						_FrameState = _FrameEnum.Current;
					}
					else
					{
						status = FrameProcessStatus.NotEnoughData;
					}
					break;
				case FrameState.SubFunction:
					if (HasRequiredData(2))
					{
						// The two bytes are combined high byte first by ConvertRtuToInt.
						_ResponseFrame.SubFunction = (ushort)ConvertRtuToInt(_DataBuffer, _ProcessCursorPosition, 2);
						_ProcessCursorPosition += 2;
						_FrameEnum.MoveNext();
						_FrameState = _FrameEnum.Current;
					}
					else
					{
						status = FrameProcessStatus.NotEnoughData;
					}
					break;
				case FrameState.ReadCount:
					if (HasRequiredData(1))
					{
						// This is the second byte value in the 
						// received buffer. The first byte is 
						// for function code, which is ignored.
						_ResponseFrame.DataCount = _DataBuffer[_ProcessCursorPosition];
						_ProcessCursorPosition += 1;
						_FrameEnum.MoveNext();
						_FrameState = _FrameEnum.Current;
					}
					else
					{
						status = FrameProcessStatus.NotEnoughData;
					}
					break;
				// Two bytes read high byte first and stored in the frame's ReadCount.
				case FrameState.WriteCount:
					if (HasRequiredData(2))
					{
						// This is the fourth and fifth byte value in 
						// the received buffer. The third byte is the
						// higher byte of write count for FC 16.
						// The second byte is the function code which
						// is ignored. 
						_ResponseFrame.ReadCount = (ushort)ConvertRtuToInt(_DataBuffer, _ProcessCursorPosition, 2);
						_ProcessCursorPosition += 2;
						_FrameEnum.MoveNext();
						_FrameState = _FrameEnum.Current;
					}
					else
					{
						status = FrameProcessStatus.NotEnoughData;
					}
					break;
				// Two bytes read high byte first and stored in the frame's ReadAddress.
				case FrameState.Address:
					if (HasRequiredData(2))
					{
						// This is the third and fourth byte value in the 
						// received buffer. The first byte is the 
						// function code which is ignored. 
						_ResponseFrame.ReadAddress = (ushort)ConvertRtuToInt(_DataBuffer, _ProcessCursorPosition, 2);
						_ProcessCursorPosition += 2;
						_FrameEnum.MoveNext();
						_FrameState = _FrameEnum.Current;
					}
					else
					{
						status = FrameProcessStatus.NotEnoughData;
					}
					break;
				case FrameState.Data:
					// Reads exactly the byte count taken earlier; with a count of 0 an empty array
					// is stored and the state moves on.
					if (HasRequiredData(_ResponseFrame.DataCount))
					{
                        try
                        {
                            _ResponseFrame.ResponseData = new byte[_ResponseFrame.DataCount];
                            Array.Copy(_DataBuffer, _ProcessCursorPosition, _ResponseFrame.ResponseData, 0, _ResponseFrame.DataCount);
                            _ProcessCursorPosition += _ResponseFrame.DataCount;
                            _FrameEnum.MoveNext();
                            _FrameState = _FrameEnum.Current;
                        }
                        catch (Exception ex)
                        {
                            Logger.LogError($"ModbusSerialMaster::ProcessResponseData:Exception occurred while unpacking the data from the databuffer {ex.Message}");
                            _ErrorCode = -1;
                            status = FrameProcessStatus.Error;
                            break;
                        }
					}
					else
					{
						status = FrameProcessStatus.NotEnoughData;
					}
					break;
                case FrameState.RegisterValue:
                    if (HasRequiredData(2))
                    {
                        // The two bytes are stored raw, not converted to a number.
                        _ResponseFrame.ResponseData = new byte[2];
                        Array.Copy(_DataBuffer, _ProcessCursorPosition, _ResponseFrame.ResponseData, 0, 2);
                        _ProcessCursorPosition += 2;
                        _FrameEnum.MoveNext();
                        _FrameState = _FrameEnum.Current;
                    }
                    else
                    {
                        status = FrameProcessStatus.NotEnoughData;
                    }
                    break;
                case FrameState.CoilOutput:
                    // Needs two unread bytes. The two bytes tested for the coil state are those
                    // at the cursor and cursor + 1.
                    if (HasRequiredData(2))
                    {
                        byte[] data = new byte[2];
                        Array.Copy(_DataBuffer, _ProcessCursorPosition, data, 0, 2);
                        _ResponseFrame.ResponseData = new byte[1];
                        // FF 00 maps to a single 255 byte and any other pair to a single 0 byte.
                        _ResponseFrame.ResponseData = IsCoilOn(data) ? new byte[] { 255}: new byte[1];
                        _ProcessCursorPosition += 2;
                        _FrameEnum.MoveNext();
                        _FrameState = _FrameEnum.Current;
                    }
                    else
                    {
                        status = FrameProcessStatus.NotEnoughData;
                    }
                    break;
                case FrameState.ExceptionStatus:
                    if (HasRequiredData(1))
                    {
                        _ResponseFrame.ResponseData = new byte[1];
                        Array.Copy(_DataBuffer, _ProcessCursorPosition, _ResponseFrame.ResponseData, 0, 1);
                        _ProcessCursorPosition += 1;
                        _FrameEnum.MoveNext();
                        _FrameState = _FrameEnum.Current;
                    }
                    else
                    {
                        status = FrameProcessStatus.NotEnoughData;
                    }
                    break;
                case FrameState.DiagnosticsData:
                    if (HasRequiredData(2))
                    {
                        _ResponseFrame.ResponseData = new byte[2];
                        Array.Copy(_DataBuffer, _ProcessCursorPosition, _ResponseFrame.ResponseData, 0, 2);
                        _ProcessCursorPosition += 2;
                        _FrameEnum.MoveNext();
                        _FrameState = _FrameEnum.Current;
                    }
                    else
                    {
                        status = FrameProcessStatus.NotEnoughData;
                    }
                    break;
                case FrameState.StatusAndCount:
                    // Four bytes are kept as they arrived, without conversion.
                    if (HasRequiredData(4))
                    {
                        _ResponseFrame.ResponseData = new byte[4];
                        Array.Copy(_DataBuffer, _ProcessCursorPosition, _ResponseFrame.ResponseData, 0, 4);
                        _ProcessCursorPosition += 4;
                        _FrameEnum.MoveNext();
                        _FrameState = _FrameEnum.Current;
                    }
                    else
                    {
                        status = FrameProcessStatus.NotEnoughData;
                    }
                    break;
                case FrameState.ResponseData:
                    // Needs two bytes past the cursor, so at least the CRC is present; the data
                    // itself may be empty.
                    if (HasRequiredData(2))
                    {
                        try
                        {
                            // Takes every received byte except the last two, which are left for
                            // the CRC. Example: _CurrentPosition 10 and cursor 3 give 5 data
                            // bytes, leaving bytes 8 and 9 for CheckByte.
                            int size = _CurrentPosition - 2 - _ProcessCursorPosition;
                            _ResponseFrame.ResponseData = new byte[size];
                            Array.Copy(_DataBuffer, _ProcessCursorPosition, _ResponseFrame.ResponseData, 0, size);
                            _ProcessCursorPosition += size;
                            _FrameEnum.MoveNext();
                            _FrameState = _FrameEnum.Current;
                        }
                        catch (Exception ex)
                        {
                            Logger.Exception($"ModbusSerialMaster::ProcessResponseData:Exception occurred while unpacking the Response data from the databuffer {ex.Message}",ex);
                            _ErrorCode = -1;
                            status = FrameProcessStatus.Error;
                            break;
                        }
                    }
                    else
                    {
                        status = FrameProcessStatus.NotEnoughData;
                    }
                    break;
				// MeiType, DevId, ConformityLevel, MoreFollows and NextObjectId each take one
				// byte, in the order set by _FrameEnum.
				case FrameState.MeiType:
					if (HasRequiredData(1))
					{
                        _ResponseFrame.MeiType = _DataBuffer[_ProcessCursorPosition];
						_ProcessCursorPosition += 1;
						_FrameEnum.MoveNext();
						_FrameState = _FrameEnum.Current;
					}
					else
					{
						status = FrameProcessStatus.NotEnoughData;
					}
					break;
				case FrameState.DevId:
					if (HasRequiredData(1))
					{
                        _ResponseFrame.DevIdCode = _DataBuffer[_ProcessCursorPosition];
						_ProcessCursorPosition += 1;
						_FrameEnum.MoveNext();
						_FrameState = _FrameEnum.Current;
					}
					else
					{
						status = FrameProcessStatus.NotEnoughData;
					}
					break;
				case FrameState.ConformityLevel:
					if (HasRequiredData(1))
					{
						_ResponseFrame.ConfirmityLevel = _DataBuffer[_ProcessCursorPosition];
						_ProcessCursorPosition += 1;
						_FrameEnum.MoveNext();
						_FrameState = _FrameEnum.Current;
					}
					else
					{
						status = FrameProcessStatus.NotEnoughData;
					}
					break;
				case FrameState.MoreFollows:
					if (HasRequiredData(1))
					{
						_ResponseFrame.MoreFollows = _DataBuffer[_ProcessCursorPosition];
						_ProcessCursorPosition += 1;
						_FrameEnum.MoveNext();
						_FrameState = _FrameEnum.Current;
					}
					else
					{
						status = FrameProcessStatus.NotEnoughData;
					}
					break;
				case FrameState.NextObjectId:
					if (HasRequiredData(1))
					{
						_ResponseFrame.NextObjectId = _DataBuffer[_ProcessCursorPosition];
						_ProcessCursorPosition += 1;
						_FrameEnum.MoveNext();
						_FrameState = _FrameEnum.Current;
					}
					else
					{
						status = FrameProcessStatus.NotEnoughData;
					}
					break;
				case FrameState.NumberOfObjects:
					if (HasRequiredData(1))
					{
						_ResponseFrame.NoOfObjects = _DataBuffer[_ProcessCursorPosition];
                        // A zero count is reported as NotEnoughData with the cursor unmoved, so
                        // the frame does not complete and the request waits out its response
                        // window and goes to Retry.
                        if (_ResponseFrame.NoOfObjects == 0)
                        {
                            Logger.LogError("ModbusSerialMaster::ProcessResponseData:Number of object is Zero, returning NotEnoughData");
                            return FrameProcessStatus.NotEnoughData;
                        }
						_ProcessCursorPosition += 1;
						_FrameEnum.MoveNext();
						_FrameState = _FrameEnum.Current;
					}
					else
					{
						status = FrameProcessStatus.NotEnoughData;
					}
					break;
				case FrameState.ObjectValues:
					if (HasRequiredData(2))
					{
                        // A fresh map each time this state runs keeps objects from a rewound
                        // attempt out of the next one.
                        _ResponseFrame.DeviceIdentificatinData = new Dictionary<byte, string>();

						// Saved so any shortfall can rewind the cursor and reparse the whole list
						// once more bytes arrive.
						int curProcessCursorPos = _ProcessCursorPosition;
						for (int objIdx = 0; objIdx < _ResponseFrame.NoOfObjects; ++objIdx)
						{
							if (!HasRequiredData(2))
							{
								Logger.LogError("ModbusSerialMaster::ProcessResponseData:Response does not match with response data");
								_ProcessCursorPosition = curProcessCursorPos;
								return FrameProcessStatus.NotEnoughData;
							}
							byte objId = _DataBuffer[_ProcessCursorPosition];
							_ProcessCursorPosition += 1;
							byte objLen = _DataBuffer[_ProcessCursorPosition];
							_ProcessCursorPosition += 1;
                            // Object ids must arrive in order, one apart, starting from the first
                            // id in the reply; any other id is treated like missing data.
                            if (!objId.Equals((byte)(_DataBuffer[curProcessCursorPos] + objIdx)))
                            {
                                Logger.LogError("ModbusSerialMaster::ProcessResponseData:Invalid Object ID found in Response, returning not enough data");
                                _ProcessCursorPosition = curProcessCursorPos;
                                return FrameProcessStatus.NotEnoughData;
                            }
                            if (!HasRequiredData(objLen))
							{
								Logger.LogError("ModbusSerialMaster::ProcessResponseData:Response does not match with response data");
								_ProcessCursorPosition = curProcessCursorPos;
								return FrameProcessStatus.NotEnoughData;
							}

							byte[] value = new byte[objLen];
							Array.Copy(_DataBuffer, _ProcessCursorPosition, value, 0, objLen);
							_ProcessCursorPosition += objLen;
							// Each value byte becomes the char with the same code; leading and
							// trailing spaces and NULs are trimmed.
							string objValue = ParseToString(value);
							Logger.LogInfo($"ModbusSerialMaster::ProcessResponseData:Receive Response - ObjectId {objId} and Object Value {objValue}");

                            // A repeated id replaces the earlier value instead of throwing.
                            if (_ResponseFrame.DeviceIdentificatinData.ContainsKey(objId))
                            {
                                _ResponseFrame.DeviceIdentificatinData[objId] = objValue;
                            }
                            else
                            {
                                _ResponseFrame.DeviceIdentificatinData.Add(objId, objValue);
                            }
                        }
                        // ResponseData gets the whole buffer from offset 0 to the last received
                        // byte, and the frame finishes here without a CRC check; any CRC bytes
                        // stay unread and are not part of what Respond returns.
                        _ResponseFrame.ResponseData = new byte[_CurrentPosition];
                        Array.Copy(_DataBuffer, 0, _ResponseFrame.ResponseData, 0, _CurrentPosition);
                        _FrameEnum.MoveNext();
						_FrameState = FrameState.Ready;
						status = FrameProcessStatus.Completed; //We have received enough data
					}
					else
					{
						status = FrameProcessStatus.NotEnoughData;
					}
					break;
				case FrameState.CheckByte:
					if (HasRequiredData(2))
					{
                        // The CRC covers the bytes from the slave address up to, but not
                        // including, the two check bytes.
                        int crc = ModbusCrcHelper.GetCrcData(_DataBuffer, _FrameStart, _ProcessCursorPosition - _FrameStart);
                        // The received check value is read high byte first, so GetCrcData's result
                        // must be in the same byte order for the comparison to match.
                        _ResponseFrame.CheckSum = ConvertRtuToInt(_DataBuffer, _ProcessCursorPosition, 2);
						_ProcessCursorPosition += 2;

						byte[] dataPacket = _CurrentRequest.Data;
						if (dataPacket != null)
						{
							// Byte 1 of the request is its function code. The reply must carry the
							// same code or that code plus 128, which marks an exception reply:
							// request 03 accepts 03 or 83 hex.
							byte requestFuncCode = dataPacket[1];
							if ((requestFuncCode != _ResponseFrame.FunctionCode) && (requestFuncCode != (_ResponseFrame.FunctionCode - 128)))
							{
								return FrameProcessStatus.Error;
							}
							// A busy exception code resends the request within its retry limit;
							// both checks run before the CRC comparison.
							if (_ResponseFrame.ErrorCode.Equals((byte)ModbusResponseCodes.SlaveDeviceBusy) == true)
							{
								return FrameProcessStatus.Retry;
							}
                        }

                        // A CRC mismatch sets FrameState.Error, which has no case in this switch;
                        // the state is only reset by the next Send, and with retries used up
                        // Respond returns null Data.
                        if (crc != _ResponseFrame.CheckSum)
                        {
                            _FrameState = FrameState.Error;
                            status = FrameProcessStatus.Error;
                        }
                        else
                        {
                            // Ready tells Respond to return the frame bytes, and Completed ends
                            // the Receive loop.
                            _FrameState = FrameState.Ready;
                            status = FrameProcessStatus.Completed; //We have received enough data
                        }
                    }
					else
						status = FrameProcessStatus.NotEnoughData;
					break;
				case FrameState.Exception:
					if (HasRequiredData(1))
					{
						// This is the second and third byte value in the 
						// received buffer. The first byte is 
						// the slave address 
						_ResponseFrame.DataCount = 1;
						_ResponseFrame.IsErrorFrame = true;
						_ResponseFrame.ErrorCode = GetResponseCode(_DataBuffer);
						// _ErrorCode takes the exception code, which Respond returns as
						// StatusCode.
						_ErrorCode = _ResponseFrame.ErrorCode;
						_FrameEnum.MoveNext();
						_FrameState = _FrameEnum.Current;
					}
					else
						status = FrameProcessStatus.NotEnoughData;
					break;
                case FrameState.FifoByteCount:
                    if (HasRequiredData(2))
                    {
                        // This is the second and third byte value in the 
                        // received buffer. The first byte is 
                        // the slave address in RTU
                        short fifoByteCount = (short)((_DataBuffer[_ProcessCursorPosition] << 8) + _DataBuffer[_ProcessCursorPosition + 1]);
                        // Rejects counts that could not fit in the buffer, since waiting for more
                        // data could never satisfy them.
                        if (fifoByteCount < 0 || _ProcessCursorPosition + 2 + fifoByteCount > _DataBuffer.Length)
                        {
                            Logger.LogError($"ModbusSerialMaster::ProcessResponseData:Invalid FIFO byte count {fifoByteCount}");
                            _ErrorCode = -1;
                            status = FrameProcessStatus.Error;
                            break;
                        }
                        // The cursor is not moved until count and data have all arrived, so a
                        // partial FIFO reply is parsed again from its count on the next call.
                        if (!HasRequiredData(2 + fifoByteCount))
                        {
                            status = FrameProcessStatus.NotEnoughData;
                            break;
                        }
                        _ResponseFrame.FifoByteCount = fifoByteCount;
                        _ResponseFrame.ResponseData = new byte[_ResponseFrame.FifoByteCount];
                        // The data starts after the two count bytes.
                        _ProcessCursorPosition += 2; //Move past the byte count
                        //Data
                        Array.Copy(_DataBuffer, _ProcessCursorPosition, _ResponseFrame.ResponseData, 0, _ResponseFrame.FifoByteCount);
                        _ProcessCursorPosition += _ResponseFrame.FifoByteCount;
                        _FrameEnum.MoveNext();
                        _FrameState = _FrameEnum.Current;
                    }
                    else
                        status = FrameProcessStatus.NotEnoughData;
                    break;
                default:
					// States with no case here, such as Ready or Error, throw; the Receive catch
					// turns that into error -1.
					throw new Exception();
			}
			return status;
		}

        /// <summary>
        /// Abort the processing and complete the pending requests 
        /// </summary>
        private void CancelRequest()
        {
            //first complete the current request
            if (_CurrentRequest != null)
            {
                // The current request is completed as a plain AsyncOperation, without a
                // ModbusResponse, while the worker thread may still be handling it.
                AsyncOperation asyncOperation = _CurrentRequest.AsyncResult as AsyncOperation;
                if (asyncOperation != null)
                {
                    asyncOperation.Complete();
                }
            }

            // Drains the queue through GetNextRequest so each take is locked; a null result ends
            // the drain early.
            while(_RequestQueue != null && _RequestQueue.Count > 0)
            {
                // Each queued request is taken in turn and completed until the queue is empty.
                ModbusRequest request = GetNextRequest();
                if(request == null)
                {
                    Logger.LogInfo("ModbusSerialMaster::CancelRequest:Unable to get the request from the request queue");
                    return;
                }

                AsyncOperation asyncOperation = request.AsyncResult as AsyncOperation;
                if (asyncOperation != null)
                {
                    asyncOperation.Complete();
                }
            }
        }

        private bool IsCoilOn(byte[] data)
        {
            // Only FF 00, the Modbus on value for a single coil, counts as on.
            return (data[0] == 0xFF && data[1] == 0x00);
        }

        /// <summary>
        /// Convert the given byte array in to integer
        /// </summary>
        /// <param name="buffer">buffer which contains the data</param>
        /// <param name="index">index from which to process the data</param>
        /// <param name="count">number of bytes to be converted</param>
        /// <returns>integer value</returns>
        private int ConvertRtuToInt(byte[] buffer, int index, int count)
		{
			// Returns 0 and logs when the buffer is null or empty, the index lies outside it, or
			// index plus count runs past its end; 0 is also a valid result, so callers cannot tell
			// the two apart.
			int returnValue = 0;
			if(buffer == null || (buffer.Length == 0))
			{
				Logger.LogError("ModbusSerialMaster::ConvertRtuToInt:Buffer should not be empty");
				return returnValue;
			}

			if (index < 0 || buffer.Length <= index)
			{
				Logger.LogError($"ModbusSerialMaster::ConvertRtuToInt:Index out of range {index}");
				return returnValue;
			}

			if (count < 0 || (count > buffer.Length))
			{
				Logger.LogError($"ModbusSerialMaster::ConvertRtuToInt:buffer insufficient count => {count}");
				return returnValue;
			}

			if ((index + count) > buffer.Length)
			{
				Logger.LogError($"ModbusSerialMaster::ConvertRtuToInt:Insufficient memory {index}");
				return returnValue;
			}


			// Bytes are combined high byte first. Example: 01 2C gives 0x012C, which is 300. With
			// a count above 4 the leading bytes are shifted out of the int.
			for (int i = 0; i < count; ++i)
			{
				returnValue <<= 8;
				returnValue |= (0xFF & buffer[(index + i)]);
			}

			return returnValue;
		}

        /// <summary>
        /// Parse the byte array to string
        /// </summary>
        /// <param name="bufferData">Buffer with the data to be parsed</param>
        /// <returns>string</returns>
        private string ParseToString(byte[] bufferData)
		{
            // Each byte maps to the char with the same code, so values above 127 become Latin-1
            // characters rather than being decoded as UTF-8.
            char[] charData = new char[bufferData.Length];
			for (int i = 0; i < bufferData.Length; ++i)
			{
                charData[i] = (char)bufferData[i];
            }
			string bufferString = new string(charData);
			// Only spaces and NULs at either end are removed; those inside the value are kept.
			return bufferString.Trim(' ', '\0');
		}

        #region IDisposable

        /// <summary>
        /// Closes the port and completes pending operations through Dispose(true), then forces a
        /// garbage collection.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.Collect();
        }

        /// <summary>
        /// Only the true path does anything: it closes the port and drops the receive buffer, which
        /// Open does not allocate again.
        /// </summary>
        protected void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                Close();
                _DataBuffer = null;
            }
        }

        #endregion
    }
}
