/*
 * Bundles what an action needs into one IActionHostServices object: its label, blocking flag,
 * logger, action list, renderer bootstrapper, parameter view-model factory, device-screen host
 * services and renderer behavior. The constructor checks most inputs and stores each value in a
 * backing field through a private setter, so callers can only read the values afterwards. Dispose,
 * whether called directly or from the finalizer, sets the reference fields to null. The readonly
 * renderer behavior is the exception and stays set.
 */
namespace Velledex.DeviceUI.Actions.Interfaces
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Client.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using System.Diagnostics.CodeAnalysis;

    public class ActionHostServices : IActionHostServices
    {
        private string _label;
        private bool _isBlocking;
        private ILogger _logger;
        private IEnumerable<IActionBase> _uidActions;
        private IRendererBootstrapper _rendererBootstrapper;
        private IParameterViewModelFactory _parameterViewModelFactory;
        private IHostServices _hostServices;

        /// <summary>
        /// Readonly, so unlike the other fields it is set only in the constructor and Dispose
        /// leaves it in place.
        /// </summary>
        private readonly IRendererBehavior _rendererBehavior;

        public string Label
        {
            get
            {
                return this._label;
            }
            private set
            {
                this._label = value;
            }
        }

        public bool IsBlocking
        {
            get
            {
                return this._isBlocking;
            }

            private set
            {
                this._isBlocking = value;
            }
        }

        public ILogger Logger
        {
            get
            {
                return this._logger;
            }

            private set
            {
                this._logger = value;
            }
        }

        /// <summary>
        /// Null when null was passed to the constructor, and also after Dispose.
        /// </summary>
        public IEnumerable<IActionBase> UidActions
        {
            get
            {
                return this._uidActions;
            }

            private set
            {
                this._uidActions = value;
            }
        }

        public IRendererBootstrapper RendererBootstrapper
        {
            get 
            {
                return this._rendererBootstrapper;
            }

            private set
            {
                this._rendererBootstrapper = value;
            }
        }

        public IParameterViewModelFactory ParameterViewModelFactory
        {
            get
            {
                return this._parameterViewModelFactory;
            }

            private set
            {
                this._parameterViewModelFactory = value;
            }
        }

        /// <summary>
        /// Backed by _hostServices and returns null once Dispose has run.
        /// </summary>
        public IHostServices DeviceScreenHostServices
        {
            get
            {
                return this._hostServices;
            }

            private set
            {
                this._hostServices = value;
            }
        }

        public IRendererBehavior RendererBehavior
        {
            get
            {
                return this._rendererBehavior;
            }
        }

        /// <summary>
        /// The checks run in parameter order and the first failure throws, so a call with several
        /// bad arguments reports only the first.
        /// </summary>
        public ActionHostServices(
            string label
            , ILogger logger
            , IEnumerable<IActionBase> uidActions
            , IRendererBootstrapper rendererBootstrapper
            , IParameterViewModelFactory parameterViewModelFactory
            , IHostServices hostServices
            , IRendererBehavior rendererBehavior
            , bool isBlocking
        )
        {
            // An empty label is rejected as well as a null one, and both cases throw
            // ArgumentNullException.
            if (String.IsNullOrEmpty(label))
            {
                throw new ArgumentNullException("label");
            }

            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (rendererBootstrapper == null)
            {
                throw new ArgumentNullException("rendererBootstrapper");
            }

            if (parameterViewModelFactory == null)
            {
                throw new ArgumentNullException("parameterViewModelFactory");
            }

            if (hostServices == null)
            {
                throw new ArgumentNullException("hostServices");
            }

            // uidActions and rendererBehavior are not checked above, so either may be stored as
            // null.
            this.Label = label;
            this.Logger = logger;
            this.UidActions = uidActions;
            this.RendererBootstrapper = rendererBootstrapper;
            this.ParameterViewModelFactory = parameterViewModelFactory;
            this.DeviceScreenHostServices = hostServices;
            this.IsBlocking = isBlocking;
            // Written to the field directly because RendererBehavior has no setter.
            this._rendererBehavior = rendererBehavior;
        }

        /// <summary>
        /// Runs the same release steps as an explicit Dispose when the object is collected.
        /// </summary>
        ~ActionHostServices()
        {
            Dispose();
        }

        /// <summary>
        /// Always passes true, but Dispose(bool) never reads the flag, so both paths do the same
        /// work.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Nulls the logger, action list, bootstrapper, factory and host services, while Label,
        /// IsBlocking and the renderer behavior keep their values. A second call does no extra
        /// work: UidActions is already null, so its block is skipped, and the other fields are just
        /// set to null again.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly", Justification = "Nothing to release.")]
        private void Dispose(bool disposing)
        {
            this._logger = null;

            // This check lets Dispose run when no action list was supplied, or after an earlier
            // Dispose.
            if (this.UidActions != null)
            {
                this.UidActions.ToList().Clear();
                this.UidActions = null;
            }

            this._rendererBootstrapper = null;
            this._parameterViewModelFactory = null;
            this._hostServices = null;
        }
    }
}
