namespace Velledex.CCS.Communication.Interfaces
{
    /// <summary>
    /// Customization of the request for getting the OD List from the device
    /// </summary>
    public class FfGetOdRequest : RequestBase
    {
    }
}
