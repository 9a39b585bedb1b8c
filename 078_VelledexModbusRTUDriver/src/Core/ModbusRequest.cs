/*
 * Carries one Modbus request through sending. Its transaction ID is fixed at construction, while
 * the payload, the asynchronous result and a retry count can all be changed later. ToString
 * formats the payload bytes as hyphen-separated hex and returns an empty string when there is no
 * payload or the conversion fails.
 */
using System;

using Velledex.Modbus.Common.Logger;

namespace Velledex.ModbusRTU.Driver.Core
{
    internal class ModbusRequest
    {
        #region Fields

        /// <summary>
        /// Starts at 1 for every new request; only the RetryCount setter changes it in this class.
        /// </summary>
        private int _RetryCount = 1;
        private Guid _TransactionId;
        private byte[] _Data;
        /// <summary>
        /// Stays null until it is assigned through AsyncResult.
        /// </summary>
        private IAsyncResult _AsyncResult;

        #endregion

        #region Properties

        /// <summary>
        /// 재전송 횟수
        /// </summary>
        public int RetryCount
        {
            get { return _RetryCount; }
            set { _RetryCount = value; }
        }

        /// <summary>
        /// 트랜잭션 ID
        /// </summary>
        public Guid TransactionId
        {
            get { return _TransactionId; }
        }

        /// <summary>
        /// 요청 데이터
        /// </summary>
        public byte[] Data
        {
            get { return _Data; }
            // Unlike TransactionId, the payload can be swapped after construction, so ToString
            // reflects whichever array is current.
            set { _Data = value; }
        }

        /// <summary>
        /// 비동기 요청 결과
        /// </summary>
        public IAsyncResult AsyncResult
        {
            get { return _AsyncResult; }
            set { _AsyncResult = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// 기본 생성자
        /// </summary>
        /// <param name="transactionId">트랜잭션 ID</param>
        /// <param name="data">요청 데이터</param>
        public ModbusRequest(Guid transactionId, byte[] data)
        {
            _TransactionId = transactionId;
            _Data = data;
        }

        #endregion

        #region Methods

        /// <summary>
        /// 객체를 문자열로 표현
        /// </summary>
        public override string ToString()
        {
            string description = string.Empty;

            if (_Data == null)
            {
                return description;
            }

            try
            {
                // For example, bytes 0x11, 0x06 become "11-06".
                description = BitConverter.ToString(_Data);
            }
            catch (Exception ex)
            {
                // The failure is only logged, and the method still returns the empty string.
                Logger.LogError(string.Format("ModbusRequest::ToString(). Failed to convert byte array to string. {0}", ex.Message));
            }

            return description;
        }

        #endregion Methods
    }
}
