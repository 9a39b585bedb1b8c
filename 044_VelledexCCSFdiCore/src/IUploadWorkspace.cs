namespace Velledex.CCS.Fdi.Core
{
    /// <summary>
    /// The transfer workspace of an upload: values read from the device go to the configuration.
    /// </summary>
    public interface IUploadWorkspace : ITransferConfigWorkspace
    {
    }
}
