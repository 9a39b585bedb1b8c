namespace Velledex.ModbusRTU.Driver
{
    /// <summary>
    /// IO 예외 발생 시 호출되는 대리자
    /// </summary>
    public delegate void IoExceptionDelegate();
}
