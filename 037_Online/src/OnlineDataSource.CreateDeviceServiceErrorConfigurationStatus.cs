using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Fdi.Core;

public partial class OnlineDataSource
{
    /// <summary>
    /// The quality of a value the device service did not deliver: a communication error carrying a
    /// configuration status with the service's own status inside.
    /// </summary>
    private DataQuality CreateDeviceServiceErrorConfigurationStatus(Status deviceServiceStatus)
    {
        return new DataQuality(QualityEnum.DeviceCommunicationError, new ConfigurationStatus(ConfigurationStatusCode.CommunicationError, deviceServiceStatus));
    }
}
