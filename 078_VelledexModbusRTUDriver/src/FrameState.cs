namespace Velledex.ModbusRTU.Driver
{
    /// <summary>
    /// 응답 패킷 상태
    /// </summary>
    internal enum FrameState
    {
        /// <summary>
        /// 초기 상태
        /// </summary>
        None,

        /// <summary>
        /// MODBUS 3.5 Char Delimiter
        /// </summary>
        Delimiter,

        /// <summary>
        /// 슬레이브 주소
        /// </summary>
        SlaveAddress,

        /// <summary>
        /// 명령어 코드
        /// </summary>
        FunctionCode,

        /// <summary>
        /// 세부 명령어 코드
        /// </summary>
        SubFunction,

        /// <summary>
        /// 레지스터 주소
        /// </summary>
        Address,

        /// <summary>
        /// 읽기 수량
        /// </summary>
        ReadCount,

        /// <summary>
        /// 쓰기 수량
        /// </summary>
        WriteCount,

        /// <summary>
        /// 예외 코드
        /// </summary>
        Exception,

        /// <summary>
        /// 데이터
        /// </summary>
        Data,

        /// <summary>
        /// 레지스터 값
        /// </summary>
        RegisterValue,

        /// <summary>
        /// 체크 바이트 (CRC)
        /// </summary>
        CheckByte,

        /// <summary>
        /// 준비 완료
        /// </summary>
        Ready,

        /// <summary>
        /// 오류 발생
        /// </summary>
        Error,

        /// <summary>
        /// 응답 데이터
        /// </summary>
        ResponseData,

        /// <summary>
        /// 코일 출력
        /// </summary>
        CoilOutput,

        /// <summary>
        /// 예외 상태
        /// </summary>
        ExceptionStatus,

        /// <summary>
        /// 진단 데이터
        /// </summary>
        DiagnosticsData,

        /// <summary>
        /// 상태 및 개수
        /// </summary>
        StatusAndCount,

        /// <summary>
        /// FIFO 바이트 수
        /// </summary>
        FifoByteCount,

        /// <summary>
        /// MEI 타입
        /// </summary>
        MeiType,

        /// <summary>
        /// 장치 ID
        /// </summary>
        DevId,

        /// <summary>
        /// 적합성 레벨
        /// </summary>
        ConformityLevel,

        /// <summary>
        /// 추가 데이터 존재 여부
        /// </summary>
        MoreFollows,

        /// <summary>
        /// 다음 객체 ID
        /// </summary>
        NextObjectId,

        /// <summary>
        /// 객체 개수
        /// </summary>
        NumberOfObjects,

        /// <summary>
        /// 객체 값
        /// </summary>
        ObjectValues
    }
}
