/*
 * Defines the constructor of a partial builtin-support class: it takes eight service dependencies,
 * rejects any null one with an ArgumentNullException, keeps each in a read-only field, and then
 * writes an informational log entry announcing that the instance was created.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.DefaultValueRule;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.BuiltinSupport
{
    public partial class GetValueBuiltin : IBuiltinSupport
    {
        readonly IWorkspaceDirector _workspaceDirector;
        readonly IDefaultValueRule _defaultValueRule;
        readonly IProtocol _protocol;
        readonly ILogger _logger;
        readonly IActionHandler _actionHandler;
        readonly IEddService _eddService;
        readonly IConfigurationSettings _configurationSettings;
        /// <summary>
        /// Created here rather than passed in, so each instance gets its own monitor object that is
        /// not shared with any other instance.
        /// </summary>
        readonly object _dynamicLock = new object();
        readonly ICallContextManager _callContextManager;

        public GetValueBuiltin(
            ICallContextManager callContextManager,
            IConfigurationSettings configurationSettings,
            IWorkspaceDirector workspaceDirector,
            IActionHandler actionHandler,
            IEddService eddService,
            IDefaultValueRule defaultValueRule,
            IProtocol protocol,
            ILogger logger)
        {
            // Arguments are checked in parameter order, and each is stored right after its check,
            // so the exception names the first null argument; any throw leaves the object
            // unconstructed.
            if (callContextManager == null)
            {
                throw new ArgumentNullException("callContextManager");
            }

            _callContextManager = callContextManager;

            if (configurationSettings == null)
            {
                throw new ArgumentNullException("configurationSettings");
            }

            _configurationSettings = configurationSettings;

            if (workspaceDirector == null)
            {
                throw new ArgumentNullException("workspaceDirector");
            }

            _workspaceDirector = workspaceDirector;

            if (actionHandler == null)
            {
                throw new ArgumentNullException("actionHandler");
            }

            _actionHandler = actionHandler;

            if (eddService == null)
            {
                throw new ArgumentNullException("eddService");
            }

            _eddService = eddService;

            if (defaultValueRule == null)
            {
                throw new ArgumentNullException("defaultValueRule");
            }

            _defaultValueRule = defaultValueRule;

            if (protocol == null)
            {
                throw new ArgumentNullException("protocol");
            }

            _protocol = protocol;

            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            _logger = logger;

            // This entry is written only after every check has passed, so a creation entry means
            // all eight dependencies were supplied; it is tagged with two categories at
            // Information level, with null as its third argument.
            LogEntry entry = new LogEntry("GetValueBuiltin created", new List<string>()
                        {
                            "General",
                            "LifetimeManagement"
                        },
                        null,
                        TraceEventType.Information);
            // This call goes through the logger field, which the last null check above has already
            // verified, so it never runs with a null logger.
            _logger.Log(entry);
        }
    }
}
