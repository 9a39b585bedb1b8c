/*
 * Holds one outgoing transmission. Its transaction ID and payload bytes are fixed when it is
 * constructed, and callers attach an asynchronous result afterwards through the setter. ToString
 * renders the payload as hyphen-separated hex text and falls back to an empty string.
 */
using System;

using Velledex.Modbus.Common.Logger;

namespace Velledex.ModbusRTU.Driver.Core
{
    internal class ChannelRequest : IChannelRequest
    {
        #region Fields

        private Guid _TransactionId;
        private byte[] _Data;
        /// <summary>
        /// Null until a caller assigns AsyncResult; the constructor leaves it unset.
        /// </summary>
        private IAsyncResult _AsyncResult;

        #endregion Fields

        #region Properties

        /// <summary>
        /// 트랜잭션 ID (읽기 전용)
        /// </summary>
        public Guid TransactionId
        {
            get { return _TransactionId; }
        }

        /// <summary>
        /// 전송 데이터 바이트 배열 (읽기 전용)
        /// </summary>
        public byte[] Data
        {
            // Returns the stored array itself, so element changes made through it are seen by
            // every holder of this request.
            get { return _Data; }
        }

        /// <summary>
        /// 비동기 결과 객체
        /// </summary>
        public IAsyncResult AsyncResult
        {
            get { return _AsyncResult; }
            set { _AsyncResult = value; }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// 기본 생성자
        /// </summary>
        /// <param name="transactionId">트랜잭션 ID</param>
        /// <param name="data">전송 데이터</param>
        public ChannelRequest(Guid transactionId, byte[] data)
        {
            _TransactionId = transactionId;
            _Data = data;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// 객체를 문자열로 표현
        /// </summary>
        public override string ToString()
        {
            string description = string.Empty;

            // A null payload yields an empty string instead of an exception.
            if (_Data == null)
            {
                return description;
            }

            try
            {
                // Produces uppercase hex pairs joined by hyphens: bytes 0x01, 0x03, 0x00 become
                // "01-03-00", and an empty array gives an empty string.
                description = BitConverter.ToString(_Data);
            }
            catch (Exception ex)
            {
                // On failure the error is logged and the empty description is still returned, so
                // ToString does not throw.
                Logger.LogError(string.Format("ChannelRequest::ToString(). Failed to convert byte array to string. {0}", ex.Message));
            }

            return description;
        }

        #endregion Methods
    }
}
