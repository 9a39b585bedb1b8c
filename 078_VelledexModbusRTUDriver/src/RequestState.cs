namespace Velledex.ModbusRTU.Driver
{
    /// <summary>
    /// 요청 상태
    /// </summary>
    internal enum RequestState
    {
        /// <summary>
        /// 상태 없음
        /// </summary>
        None,

        /// <summary>
        /// 준비 완료
        /// </summary>
        Ready,

        /// <summary>
        /// 전송중
        /// </summary>
        Send,

        /// <summary>
        /// 수신중
        /// </summary>
        Receive,

        /// <summary>
        /// 완료됨
        /// </summary>
        Completed,

        /// <summary>
        /// 재시도
        /// </summary>
        Retry
    }
}
