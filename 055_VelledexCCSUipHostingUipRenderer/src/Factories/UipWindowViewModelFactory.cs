/*
 * Builds window shell view models for UIP instances. The constructor validates and stores a set of
 * shared collaborators: factories, the information provider, the error-code message service, the
 * dispatcher, the logger and a default label. Each Create call pairs those shared objects with
 * per-call arguments (system and instance ids, contexts, callbacks, launcher, launch source, lock
 * manager) and returns a new UipWindowShellViewModel. The two Create overloads differ only in
 * which label reaches the shell view model.
 */
using System.Windows.Threading;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.ViewModels;
using Fdi.Dtm.Ui;

using System;
using Velledex.CCS.Common.Contexts;

namespace Velledex.CCS.UipHosting.UipRenderer.Factories
{
    /// <summary>
    /// Each instance built by this factory shares the same stored collaborators, so they outlive
    /// any single window view model.
    /// </summary>
    public class UipWindowViewModelFactory : IUipWindowViewModelFactory
    {
        #region Fields

        private readonly ILogger _logger;
        private readonly IUipFrameModelFactory _uipFrameFactory;
        private readonly IUipProgressViewModelFactory _uipProgressViewModelFactory;
        private readonly IUipRendererViewModelFactory _uipRendererViewModelFactory;
        private readonly IUipInformationProvider _uipInformationProvider;
        private readonly IUipAuditTrailFactory _uipAuditTrailFactory;
        private readonly IUipDeviceAccessFactory _uipDirectAccessFactory;
        private readonly ISubscriptionManagerFactory _subscriptionManagerFactory;
        private readonly IUipActionsModelFactory _uipActionsModelFactory;
        private readonly IUipErrorCodeMessageService _uipErrorCodeMessageService;
        /// <summary>
        /// Passed unchanged to every shell view model, which ties all of them to this dispatcher's
        /// thread.
        /// </summary>
        private readonly Dispatcher _dispatcher;
        /// <summary>
        /// Default label, used by the Create overload that takes no label of its own.
        /// </summary>
        private readonly string _label;
        /// <summary>
        /// The only field not set by the constructor; it stays null until assigned through
        /// UipLauncherFactory.
        /// </summary>
        private IUipLauncherFactory _uipLauncherFactory;

        #endregion Fields

        #region Public Properties

        public IUipLauncherFactory UipLauncherFactory
        {
            get => _uipLauncherFactory;
            set => _uipLauncherFactory = value;
        }

        #endregion Public Properties

        #region ctor
        public UipWindowViewModelFactory(IUipInformationProvider uipInformationProvider,
            IUipFrameModelFactory uipFrameFactory,
            IUipProgressViewModelFactory uipProgressViewModelFactory,
            IUipRendererViewModelFactory uipRendererViewModelFactory, IUipAuditTrailFactory uipAuditTrailFactory,
            IUipDeviceAccessFactory uipDirectAccessFactory,
            ISubscriptionManagerFactory subscriptionManagerFactory,
            IUipActionsModelFactory uipActionsModelFactory,
            Dispatcher dispatcher, ILogger logger, IUipErrorCodeMessageService uipErrorCodeMessageService, string label)
        {
            // Every shared dependency is checked before any field is assigned, so a failed
            // construction leaves no half-built factory.
            if (uipInformationProvider == null)
                throw new ArgumentNullException(nameof(uipInformationProvider));
            if (uipFrameFactory == null)
                throw new ArgumentNullException(nameof(uipFrameFactory));
            if (uipRendererViewModelFactory == null)
                throw new ArgumentNullException(nameof(uipRendererViewModelFactory));
            if (uipProgressViewModelFactory == null)
                throw new ArgumentNullException(nameof(uipProgressViewModelFactory));
            if (uipAuditTrailFactory == null)
                throw new ArgumentNullException(nameof(uipAuditTrailFactory));
            if (uipDirectAccessFactory == null)
                throw new ArgumentNullException(nameof(uipDirectAccessFactory));
            if (subscriptionManagerFactory == null)
                throw new ArgumentNullException(nameof(subscriptionManagerFactory));
            if (uipActionsModelFactory == null)
                throw new ArgumentNullException(nameof(uipActionsModelFactory));
            if (dispatcher == null)
                throw new ArgumentNullException(nameof(dispatcher));
            if (logger == null)
                throw new ArgumentNullException(nameof(logger));
            if (uipErrorCodeMessageService == null)
                throw new ArgumentNullException(nameof(uipErrorCodeMessageService));
            // An empty label is rejected as well as null, and both cases raise
            // ArgumentNullException rather than ArgumentException.
            if (string.IsNullOrEmpty(label))
                throw new System.ArgumentNullException(nameof(label));

            _uipInformationProvider = uipInformationProvider;
            _uipProgressViewModelFactory = uipProgressViewModelFactory;
            _uipRendererViewModelFactory = uipRendererViewModelFactory;
            _uipFrameFactory = uipFrameFactory;
            _uipAuditTrailFactory = uipAuditTrailFactory;
            _uipDirectAccessFactory = uipDirectAccessFactory;
            _subscriptionManagerFactory = subscriptionManagerFactory;
            _uipActionsModelFactory = uipActionsModelFactory;
            _dispatcher = dispatcher;
            _logger = logger;
            _uipErrorCodeMessageService = uipErrorCodeMessageService;
            _label = label;
        }
        #endregion

        #region Public Member Functions

        /// <summary>
        /// The per-call arguments are forwarded exactly as given, and this method checks none of
        /// them itself.
        /// </summary>
        public IUipWindowShellViewModel Create(SystemId systemId,
            IUipInstanceId uipInstanceId,
            Context context,
            CallContext callContext,
                        IUipClosingCallback uipClosingCallback,
            IUipErrorCallback uipErrorCallback,
            IUipLauncher uipLauncher,
            LaunchSource launchSource,
            ILockManager internalLockManager)
        {
            // The shell constructor takes callContext ahead of the information provider and
            // context after it, and internalLockManager before launchSource. Its argument order
            // therefore differs from this method's parameter order, so edit these lists against
            // the constructor signature.
            return new UipWindowShellViewModel(systemId, uipInstanceId, callContext, _uipInformationProvider, context, _uipFrameFactory,
                _uipProgressViewModelFactory, _uipRendererViewModelFactory, _uipAuditTrailFactory,
                uipClosingCallback,uipErrorCallback, uipLauncher, _uipDirectAccessFactory,
                _subscriptionManagerFactory, _uipActionsModelFactory, _dispatcher, _logger, _uipErrorCodeMessageService, _label, internalLockManager, launchSource);
        }

        /// <summary>
        /// Same as the other overload except for the label, which comes from uipLabel and replaces
        /// the stored default for this one window only.
        /// </summary>
        public IUipWindowShellViewModel Create(SystemId systemId, IUipInstanceId uipInstanceId, Context context, CallContext callContext, IUipClosingCallback uipClosingCallback, IUipErrorCallback uipErrorCallback, IUipLauncher uipLauncher, LaunchSource launchSource, ILockManager internalLockManager, string uipLabel)
        {
            return new UipWindowShellViewModel(systemId, uipInstanceId, callContext, _uipInformationProvider, context, _uipFrameFactory,
                _uipProgressViewModelFactory, _uipRendererViewModelFactory, _uipAuditTrailFactory,
                uipClosingCallback, uipErrorCallback, uipLauncher, _uipDirectAccessFactory,
                _subscriptionManagerFactory, _uipActionsModelFactory, _dispatcher, _logger, _uipErrorCodeMessageService, uipLabel, internalLockManager,  launchSource);
        }

        #endregion
    }
}
