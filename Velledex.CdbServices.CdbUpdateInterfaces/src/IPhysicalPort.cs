namespace Velledex.CdbServices.CdbUpdateInterfaces
{
    /// <summary>
    /// The serial link to the board's boot loaders.
    /// </summary>
    public interface IPhysicalPort
    {
        void OpenPort();
        bool SendData(byte[] txData);
        int RcvData(ref byte[] rxData, int ReadTimeout = 0);
        void ClosePort();
        void Flush();
    }
}
