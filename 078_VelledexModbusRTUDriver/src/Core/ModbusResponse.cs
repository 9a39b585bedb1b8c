namespace Velledex.ModbusRTU.Driver.Core
{
    /// <summary>
    /// Modbus 응답 정보
    /// </summary>
    public class ModbusResponse
    {
        #region Fields

        /// <summary>
        /// Null until a response payload is assigned, so readers must check before use.
        /// </summary>
        private byte[]? _Data;
        private int _StatusCode;

        #endregion

        #region Properties

        /// <summary>
        /// 응답 데이터
        /// </summary>
        public byte[]? Data
        {
            get { return _Data; }
            set { _Data = value; }
        }

        /// <summary>
        /// 상태 코드
        /// </summary>
        public int StatusCode
        {
            // Holds ModbusResponseCodes values as an int, e.g. 0 for Good or -1 for Bad.
            get { return _StatusCode; }
            set { _StatusCode = value; }
        }

        #endregion
    }
}
