namespace Velledex.ModbusRTU.Driver
{
    /// <summary>
    /// 응답 패킷 처리 상태
    /// </summary>
    internal enum FrameProcessStatus
    {
        /// <summary>
        /// 초기 상태
        /// </summary>
        None,

        /// <summary>
        /// 추가 데이터 대기중
        /// </summary>
        More,

        /// <summary>
        /// 데이터 부족
        /// </summary>
        NotEnoughData,

        /// <summary>
        /// 오류 발생
        /// </summary>
        Error,

        /// <summary>
        /// 완료됨
        /// </summary>
        Completed,

        /// <summary>
        /// 실패
        /// </summary>
        Failed,

        /// <summary>
        /// 재시도
        /// </summary>
        Retry
    }
}
