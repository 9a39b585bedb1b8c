/*
 * Hands out action managers that all draw on one set of services: the constructor captures the
 * seven dependencies once, and every GetActionManager call turns them into a new
 * DeviceActionManager without keeping any record of what it returned.
 */
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Threading.Implementation;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

/// <summary>
/// Creates a DeviceActionManager with the shared services each time SystemLocator meets a new device.
/// </summary>
public class DeviceActionManagerProvider : IActionManagerProvider
{
    /// <summary>
    /// These fields are only passed on, so every manager created here shares these same service
    /// instances.
    /// </summary>
    private readonly ILogger logger;
    private readonly IPrivateThreadPool2 privateThreadPool;
    private readonly IResponseCallbackFactory responseCallbackFactory;
    private readonly IReferenceStore referenceStore;
    private readonly INotificationService notificationService;
    private readonly IParameterBrowsePathBuilder parameterBrowsePathBuilder;
    private readonly INodeRegistry nodeRegistry;

    public DeviceActionManagerProvider(ILogger logger, IPrivateThreadPool2 privateThreadPool, IResponseCallbackFactory responseCallbackFactory, IReferenceStore referenceStore,
        INotificationService notificationService, IParameterBrowsePathBuilder parameterBrowsePathBuilder, INodeRegistry nodeRegistry)
    {
        this.logger = logger;
        this.privateThreadPool = privateThreadPool;
        this.responseCallbackFactory = responseCallbackFactory;
        this.referenceStore = referenceStore;
        this.notificationService = notificationService;
        this.parameterBrowsePathBuilder = parameterBrowsePathBuilder;
        this.nodeRegistry = nodeRegistry;
    }

    public IActionManager GetActionManager()
    {
        // Each call builds a new instance, so managers share the injected services but none of
        // their own state, and a caller who asks twice gets two independent managers.
        return new DeviceActionManager(logger, privateThreadPool, responseCallbackFactory, referenceStore, notificationService, parameterBrowsePathBuilder, nodeRegistry);
    }
}
