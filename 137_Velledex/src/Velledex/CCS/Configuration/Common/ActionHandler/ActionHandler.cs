/*
 * Holds the shared state and construction of the action handler: collaborators passed to the
 * constructor are kept in fields that the handler's other methods read. The constructor rejects
 * six null dependencies, assigns the rest as given and writes one information log entry. The
 * workspace factory is not a constructor argument; it is supplied afterwards through
 * SetWorkspaceFactory, so it is null until then. Whether the handler counts as online is decided
 * purely by the runtime type of the view.
 */
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.ExternalServices.ConfigChangeCounterService;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Threading.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Configuration.Common.Interfaces.CircularDependencyChecker;
using Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces;

namespace Velledex.CCS.Configuration.Common.ActionHandler
{
    // ReSharper disable once InconsistentNaming
    public partial class ActionHandler : IActionHandler, IDisposable
    {
        #region Private members

        /// <summary>
        /// Readonly reference, so this one list instance lasts for the handler's lifetime and only
        /// its contents change; it starts empty.
        /// </summary>
        private readonly List<ActionTableEntry> _runningActionTable = new List<ActionTableEntry>();

        private readonly IEddService _eddService;
        private readonly IView _view;
        private readonly IWorkspaceDirector _workspaceDirector;
        private readonly IDefaultValueResolver _defaultValueResolver;
        private readonly IAttributeResolverLocator _attributeResolverLocator;
        /// <summary>
        /// Not readonly and not set by the constructor: it stays null until SetWorkspaceFactory is
        /// called, and any later call replaces it.
        /// </summary>
        private IWorkspaceFactory _workspaceFactory;
        private readonly ICallContextManager _callContextManager;
        private readonly IReferenceBuilderLocator _referenceBuilderLocator;
        private readonly ILogger _logger;
        private readonly INotificationService _notificationService;
        private readonly IActionConfigureCallback _unsolicitedUiCallback;
        private readonly object _unsolicitedUiCallbackState;
        private readonly IDynamicVariableScheduler _dynamicVariableScheduler;
        /// <summary>
        /// Both this counter and the flag below start at zero and false, set explicitly in the
        /// constructor.
        /// </summary>
        private int _inputRequestCount;
        private bool _isCommunicationLocked;
        /// <summary>
        /// A dedicated readonly object created with the handler, so its identity never changes.
        /// </summary>
        private readonly object _communicationsLock = new object();
        private readonly ICircularDependencyChecker _circularDependencyChecker;
        private readonly IActionModifier _actionModifier;
        private readonly IConfigChangeCounterService _configChangeCounterService;

        #endregion Private members

        #region Constructors

        /// <summary>
        /// Only six arguments are null-checked; view, resolvers, notification service, callback,
        /// callback state, action modifier and change counter service are stored even when null.
        /// The logger is not checked but is called before the constructor returns, so a null logger
        /// makes construction fail with a NullReferenceException instead of an
        /// ArgumentNullException.
        /// </summary>
        public ActionHandler(ICircularDependencyChecker circularDependencyChecker, IEddService eddService, IView view, IWorkspaceDirector workspaceDirector, IDynamicVariableScheduler dynamicVariableScheduler, IDefaultValueResolver defaultValueResolver, IAttributeResolverLocator attributeResolverLocator, ICallContextManager callContextManager,
            IReferenceBuilderLocator referenceBuilderLocator, ILogger logger, INotificationService notificationService, IActionConfigureCallback unsolicitedUiCallback, object unsolicitedUiCallbackState, IActionModifier actionModifier, IConfigChangeCounterService configChangeCounterService)
        {
            if (circularDependencyChecker == null)
            {
                throw new ArgumentNullException(nameof(circularDependencyChecker));
            }

            if (eddService == null)
            {
                throw new ArgumentNullException(nameof(eddService));
            }

            if (workspaceDirector == null)
            {
                throw new ArgumentNullException(nameof(workspaceDirector));
            }

            if (callContextManager == null)
            {
                throw new ArgumentNullException(nameof(callContextManager));
            }

            if (referenceBuilderLocator == null)
            {
                throw new ArgumentNullException(nameof(referenceBuilderLocator));
            }

            if (dynamicVariableScheduler == null)
            {
                throw new ArgumentNullException(nameof(dynamicVariableScheduler));
            }

            _actionModifier = actionModifier;
            _circularDependencyChecker = circularDependencyChecker;
            _workspaceDirector = workspaceDirector;
            _eddService = eddService;
            _view = view;
            _defaultValueResolver = defaultValueResolver;
            _attributeResolverLocator = attributeResolverLocator;
            _callContextManager = callContextManager;
            _referenceBuilderLocator = referenceBuilderLocator;
            _dynamicVariableScheduler = dynamicVariableScheduler;
            _inputRequestCount = 0;
            _isCommunicationLocked = false;
            _logger = logger;
            _notificationService = notificationService;
            _unsolicitedUiCallback = unsolicitedUiCallback;
            _unsolicitedUiCallbackState = unsolicitedUiCallbackState;
            _configChangeCounterService = configChangeCounterService;

            // Tags the entry with the "General" and "LifetimeManagement" categories at Information
            // level, passing null for the third argument.
            LogEntry logEntry = new LogEntry("ActionHandler created", new List<string>() { "General", "LifetimeManagement" }, null, TraceEventType.Information);
            _logger.Log(logEntry);
        }

        /// <summary>
        /// Uses a type test rather than a stored flag: a view implementing IDeviceOnlineView gives
        /// true, any other view gives false, and a null view also gives false because "is" on null
        /// yields false.
        /// </summary>
        private bool ActionHandlerIsOnline() => _view is IDeviceOnlineView;                
        
        /// <summary>
        /// No null check, so passing null clears a factory set earlier.
        /// </summary>
        public void SetWorkspaceFactory(IWorkspaceFactory workspaceFactory)
        {
            _workspaceFactory = workspaceFactory;
        }

        #endregion Public methods

        #region IDisposable members

        /// <summary>
        /// Defaults to false.
        /// </summary>
        private bool _disposed;

        #endregion IDisposable members
    }
}
