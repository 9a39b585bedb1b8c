using System;

namespace Velledex.ModbusRTU.Driver.Core
{
    /// <summary>
    /// Only AsyncResult is writable, so a request can be tracked after dispatch without its id or
    /// payload changing.
    /// </summary>
    internal interface IChannelRequest
    {
        #region Properties

        /// <summary>
        /// 트랜잭션 ID
        /// </summary>
        Guid TransactionId { get; }

        /// <summary>
        /// 전송 데이터 바이트 배열
        /// </summary>
        byte[] Data { get; }

        /// <summary>
        /// 비동기 결과 객체
        /// </summary>
        IAsyncResult AsyncResult { get; set; }

        #endregion
    }
}
