/*
 * Keeps the dependencies a browse service needs and passes them, in constructor order, to a new
 * BrowseService each time CreateBrowseService is called, so callers can get services without
 * knowing how they are built.
 */
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Threading.Implementation;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

public class ParameterBrowseFactory : BrowseFactoryBase
{
    private readonly ILogger logger;
    private readonly IPrivateThreadPool2 threadPool;
    private readonly BrowseSettings browseSettings;
    private readonly IReferenceStore dataSource;
    private readonly INotificationService notificationService;
    private readonly IParameterBrowsePathBuilder browsePathBuilder;

    public ParameterBrowseFactory(ILogger logger, IPrivateThreadPool2 threadPool, BrowseSettings browseSettings, IReferenceStore dataSource, INotificationService notificationService, IParameterBrowsePathBuilder browsePathBuilder)
    {
        this.logger = logger;
        this.threadPool = threadPool;
        this.browseSettings = browseSettings;
        this.dataSource = dataSource;
        this.notificationService = notificationService;
        this.browsePathBuilder = browsePathBuilder;
    }

    /// <summary>
    /// Each call returns a separate BrowseService, yet every one receives the same logger, thread
    /// pool, reference store, notification service and path builder instances stored by this
    /// factory.
    /// </summary>
    public IBrowseService CreateBrowseService()
    {
        return new BrowseService(logger, threadPool, browseSettings, dataSource, notificationService, browsePathBuilder);
    }
}
