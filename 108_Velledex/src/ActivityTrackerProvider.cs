using Velledex.CCS.Common.Logging.Interfaces;

/// <summary>
/// Makes the activity tracker of each device node: the dispatcher that admits the device's activities and holds them
/// back while the device is in Direct Access.
/// </summary>
public class ActivityTrackerProvider
{
    private readonly ILogger logger;

    public ActivityTrackerProvider(ILogger logger)
    {
        this.logger = logger;
    }

    /// <summary>
    /// A new tracker for one device.
    /// </summary>
    public ActivityDispatcher2 MakeDeviceActivityTracker()
    {
        return new ActivityDispatcher2(logger);
    }
}
