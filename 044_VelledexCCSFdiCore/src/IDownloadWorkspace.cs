namespace Velledex.CCS.Fdi.Core
{
    /// <summary>
    /// The transfer workspace of a download: values of the configuration are written to the device.
    /// </summary>
    public interface IDownloadWorkspace : ITransferConfigWorkspace
    {
    }
}
