/*
 * Registers a host's callback so that a device view's unsolicited UI action requests can reach it.
 * RegisterCallback asks the callback factory for a forwarder bound to the model context and the
 * view's system id, packs the host callback and host state into one tuple, builds a call context
 * from the model context, and hands all of it to the unsolicited UI action manager in a single
 * specifier. Failures come back as a SingleResult carrying a client status rather than as
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.DeviceViewIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;

/// <summary>
/// Registers the host's callback for UI requests a device view sends unasked: the requests reach
/// the host through an ActionRequestForwarder, with the callback and host state in the client
/// state as InvokeAction sends them.
/// </summary>
public class UnsolicitedUiService : IUnsolicitedUiService
{
    private readonly IActionRequestCallbackFactory actionRequestCallbackFactory;
    private readonly IUnsolicitedUiActionManager unsolicitedUiActionManager;
    private readonly ILogger logger;

    public UnsolicitedUiService(IActionRequestCallbackFactory actionRequestCallbackFactory, IUnsolicitedUiActionManager unsolicitedUiActionManager, ILogger logger)
    {
        this.actionRequestCallbackFactory = actionRequestCallbackFactory ?? throw new ArgumentNullException(nameof(actionRequestCallbackFactory));
        this.unsolicitedUiActionManager = unsolicitedUiActionManager;
        this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    /// <inheritdoc />
    public SingleResult<string> RegisterCallback(Velledex.CCS.Client.Interfaces.IActionRequestCallback actionRequestCallback, DeviceViewIdentifier deviceViewIdentifier, object hostState, IModelContext modelContext)
    {
        try
        {
            var forwarder = actionRequestCallbackFactory.CreateActionRequestCallback(modelContext, deviceViewIdentifier.SystemId);
            var clientState = new Tuple<Velledex.CCS.Client.Interfaces.IActionRequestCallback, object>(actionRequestCallback, hostState);
            // The max age is resolved once here, at registration, and stored in the call context
            // along with user, language and trace ids.
            var context = new CallContext(modelContext.UserContext, modelContext.LanguageName, modelContext.MaxAgeResolver.GetMaxAge(), modelContext.GetTraceIds());
            var status = unsolicitedUiActionManager.RegisterUnsolicitedUiActionCallback(
                new RegisterUnsolicitedUiActionCallbackSpecifier(deviceViewIdentifier, forwarder, clientState, context));
            // A null status from the manager counts as a failure just like an unsuccessful one;
            // both map to ErrorRegisteringUnsolicitedUiCallback with the manager's status
            // attached.
            if (status == null || !status.IsSuccessful)
            {
                return new SingleResult<string>(status, ClientStatus.ErrorRegisteringUnsolicitedUiCallback);
            }
            // On success the result value is the fixed text "Successful".
            return new SingleResult<string>("Successful");
        }
        catch (Exception e)
        {
            // Any exception, including one raised by a null modelContext or deviceViewIdentifier,
            // is logged at error level under the General and Client categories and returned as a
            // null-valued result with its own client status instead of being rethrown.
            logger.Log(new LogEntry("An Exception occurred while registering an unsolicited UI callback.",
                new List<string> { "General", "Client" },
                new Dictionary<string, object> { { "Exception", e } },
                TraceEventType.Error));
            return new SingleResult<string>(null, ClientStatus.ExceptionWhileRegisteringUnsolicitedUiCallback);
        }
    }
}
