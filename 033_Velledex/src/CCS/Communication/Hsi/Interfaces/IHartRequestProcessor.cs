namespace Velledex.CCS.Communication.Hsi.Interfaces
{
    /// <summary>
    /// An HSI part that sends HART requests to a host and identifies HART devices.
    /// </summary>
    public interface IHartRequestProcessor : IHsiRequestProcessor
    {
    }
}
