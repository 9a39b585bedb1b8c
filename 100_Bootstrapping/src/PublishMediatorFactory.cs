/*
 * Creates the content publish mediator from the subsystem settings and logger passed to its
 * constructor.
 */
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces.Models;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;

public class PublishMediatorFactory : IUidContentPublishMediatorProvider
{
    private readonly IClientSubsystemSettings _settings;
    private readonly ILogger _logger;

    public PublishMediatorFactory( IClientSubsystemSettings settings, ILogger logger)
    {
        _settings = settings;
        _logger = logger;
    }

    /// <summary>
    /// Each call builds a separate UidContentPublisher, so callers never share one mediator
    /// instance.
    /// </summary>
    public IUidContentPublishMediator GetPublishMediator()
    {
        return new UidContentPublisher(_settings, _logger);
    }
}
