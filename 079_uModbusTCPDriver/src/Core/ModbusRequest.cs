/*
 * Holds one outgoing Modbus request frame as raw bytes. Each request carries a transaction id
 * fixed at construction, a settable communication id, a retry count starting at 1, and a slot for
 * the IAsyncResult of its asynchronous operation. ToString renders the bytes as hex for logging.
 */
using System;
using Velledex.Modbus.Common.Logger;

namespace uModbus.TCPDriver.Core
{
    class ModbusRequest
    {

        private int _RetryCount = 1;
        private Guid _CommID;
        public int RetryCount { get { return _RetryCount; } set { _RetryCount = value; } }
        
         public Guid CommID { get { return _CommID; } set { _CommID = value; } }

        private Guid _TransactionId;

        public Guid TransactionId { get { return _TransactionId; } }

     
        private byte[] _Data;
    
        public byte[] Data { get { return _Data; } set { _Data = value; } }
        private IAsyncResult _AsyncResult;
    
        /// <remarks>
        /// Here TransactionId is request id
        /// </remarks>
        public ModbusRequest(Guid transactionId, byte[] data)
        {
            _TransactionId = transactionId;
            _Data = data;
        }

        public override string ToString()
        {
            string outStr = string.Empty;
            if (_Data == null)
            {
                return outStr;
            }

            try
            {
                // BitConverter.ToString gives dash-separated hex pairs, so {0x01, 0x03} becomes
                // "01-03". On failure the error is logged and the empty string is returned.
                outStr = BitConverter.ToString(_Data);
            }
            catch (Exception ex)
            {
                Logger.LogError(string.Format("ModbusRequest::ToString(). Failed to convert byte array to string. {0}", ex.Message));
            }

            return outStr;
        }

        public IAsyncResult AsyncResult
        {
            get { return _AsyncResult; }
            set { _AsyncResult = value; }
        }
    }
}
