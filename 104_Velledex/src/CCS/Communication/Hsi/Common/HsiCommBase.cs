/*
 * Provides the shared front end for HSI communication objects, leaving transport-specific work to
 * derived classes through the abstract Hsi* and AddRequestToIncomingQueue hooks. The constructor
 * stores the incoming request queue, the configuration and the host link, and relays host
 * connection changes to this object's own HostConnectionEvent subscribers. Initialize must run
 * before requests are accepted: it subscribes to configuration changes, reads Name, starts the
 * queue and sets Initialized from InitializeHsi. QueueSendRequest and QueueIdentifyRequest reject
 * calls until then, and Shutdown undoes Initialize and calls ShutdownHsi, also from the finalizer.
 */
#region Using Statements
using System;
using System.Threading;
using cc = Velledex.CCS.Common;
using cmn = Velledex.CCS.Common.Async;
using ccslogInt = Velledex.CCS.Common.Logging.Interfaces;
using cmnstatus = Velledex.CCS.Common.Status;
using comm = Velledex.CCS.Communication;
using commint = Velledex.CCS.Communication.Interfaces;
using hsi = Velledex.CCS.Communication.Hsi.Interfaces;
using hsig = Velledex.CCS.HsiServices.Interfaces;
#endregion

namespace Velledex.CCS.Communication.Hsi.Common
{
    public abstract class HsiCommBase : hsi.IHsiComm 
    {
        #region Fields
        /// <summary>
        /// Backing delegate for HostConnectionEvent, changed only by the compare-and-swap loops in
        /// the event accessors.
        /// </summary>
        private Action<string, bool> _hostConnectionEvent;

        /// <summary>
        /// Host link whose HostConnectionEvent is forwarded through OnHostConnectionEvent from
        /// construction on, whether or not Initialize has run.
        /// </summary>
        protected readonly hsi.IHostComm HostComm;

        private hsi.IHsiConfiguration _hsiConfig;
        private hsi.IHsiIncomingRequestQueue _incomingRequestQueue;

        private bool _initialized;

        private string _name;
        #endregion

        #region Events
        public event Action<string, bool> HostConnectionEvent
        {
            add
            {
                // Lock-free add: build a combined delegate from a snapshot and swap it in only if
                // the field still holds that snapshot.
                var eventHandler = _hostConnectionEvent;
                Action<string, bool> newEventHandler;
                Action<string, bool> comparandEventHandler;
                do
                {
                    comparandEventHandler = eventHandler;
                    newEventHandler = (Action<string, bool>)Delegate.Combine(comparandEventHandler, value);
                    // CompareExchange returns the value it found; if another thread changed the
                    // field meanwhile, it differs from the comparand and the loop retries with
                    // that newer delegate, so no concurrent add or remove is lost.
                    eventHandler = Interlocked.CompareExchange(ref _hostConnectionEvent, newEventHandler, comparandEventHandler);
                } while (eventHandler != comparandEventHandler);
            }
            remove
            {
                var eventHandler = _hostConnectionEvent;
                Action<string, bool> newEventHandler;
                Action<string, bool> comparandEventHandler;
                do
                {
                    comparandEventHandler = eventHandler;
                    // Same retry scheme as add; removing a handler that is not subscribed leaves
                    // the delegate unchanged and the swap still succeeds.
                    newEventHandler = (Action<string, bool>)Delegate.Remove(comparandEventHandler, value);
                    eventHandler = Interlocked.CompareExchange(ref _hostConnectionEvent, newEventHandler, comparandEventHandler);
                } while (eventHandler != comparandEventHandler);
            }
        }
        #endregion

        #region Properties
        protected hsi.IHsiConfiguration HsiConfig
        {
            get { return _hsiConfig; }
            private set { _hsiConfig = value; }
        }

        protected hsi.IHsiIncomingRequestQueue IncomingRequestQueue
        {
            get { return _incomingRequestQueue; }
            private set { _incomingRequestQueue = value; }
        }

        /// <summary>
        /// Set by Initialize from InitializeHsi's result and cleared first by Shutdown; the queue
        /// methods and Shutdown are gated on it.
        /// </summary>
        public bool Initialized
        {
            get { return _initialized; }
            set { _initialized = value; }
        }

        public string Name
        {
            get { return _name; }
            private set { _name = value; }
        }
        #endregion

        #region Constructor/Destructor
        protected HsiCommBase(hsi.IHsiIncomingRequestQueue incomingQueue, hsi.IHsiConfiguration hsiConfig, hsi.IHostComm hostComm)
        {
            HostComm = hostComm;

            // validate inputs
            if (incomingQueue == null)
            {
                throw new ArgumentNullException("incomingQueue");
            }

            if (hsiConfig == null)
            {
                throw new ArgumentNullException("hsiConfig");
            }

            // assign to properties
            HsiConfig = hsiConfig;
            IncomingRequestQueue = incomingQueue;

            // Subscribing here, not in Initialize, means connection changes reach this object's
            // subscribers even before Initialize or after Shutdown.
            HostComm.HostConnectionEvent += OnHostConnectionEvent;
        }

        ~HsiCommBase()
        {
            // Shutdown returns at once unless Initialized is true, so finalizing an instance that
            // never initialized does no teardown.
            Shutdown();
        }
        #endregion

        #region Methods
        protected abstract void HsiCancelRequest(commint.CancelRequestSpecifier spec, cmn.AsyncResult<commint.CancelRequestResult> cancelRequestAsyncResult);

        public void CancelRequest(commint.CancelRequestSpecifier spec, cmn.AsyncResult<commint.CancelRequestResult> cancelRequestAsyncResult)
        {
            // No argument or Initialized check here; the derived class receives the call as given.
            HsiCancelRequest(spec, cancelRequestAsyncResult);
        }

        protected abstract void AddRequestToIncomingQueue(commint.SpecifierBase sendSpec, cmn.AsyncResult<commint.SendRequestResult> sendRequestAsyncResult);

        protected abstract void AddRequestToIncomingQueue(commint.IdentifyDeviceSpecifier sendSpec, cmn.AsyncResult<commint.IdentifyDeviceResult> identifyRequestAsyncResult);

        public void QueueSendRequest(commint.SpecifierBase sendSpec, cmn.AsyncResult<commint.SendRequestResult> sendRequestAsyncResult)
        {
            // validate inputs
            if (sendSpec == null)
            {
                throw new ArgumentNullException("sendSpec");
            }

            if (sendRequestAsyncResult == null)
            {
                throw new ArgumentNullException("sendRequestAsyncResult");
            }

            // Null arguments are checked before initialization, so a null argument raises
            // ArgumentNullException even on an uninitialized instance.
            if (Initialized == false)
            {
                // Before Initialize has set Name it is null, which string.Format renders as empty,
                // giving " not initialized.".
                var exceptionMessage = string.Format("{0} not initialized.", Name);
                throw new cmnstatus.StatusException(new cmnstatus.Status(cmnstatus.StatusCodes.CommunicationManagerStatus.CommNotInitialized, cmnstatus.StatusType.Failure), exceptionMessage);
            }

            AddRequestToIncomingQueue(sendSpec, sendRequestAsyncResult);
        }

        public void QueueIdentifyRequest(commint.IdentifyDeviceSpecifier identifyDeviceSpecifier, cmn.AsyncResult<commint.IdentifyDeviceResult> identifyRequestAsyncResult)
        {
            // validate inputs
            if (identifyDeviceSpecifier == null)
            {
                throw new ArgumentNullException("identifyDeviceSpecifier");
            }

            if (identifyRequestAsyncResult == null)
            {
                throw new ArgumentNullException("identifyRequestAsyncResult");
            }

            if (Initialized == false)
            {
                var exceptionMessage = string.Format("{0} not initialized.", Name);
                throw new cmnstatus.StatusException(new cmnstatus.Status(cmnstatus.StatusCodes.CommunicationManagerStatus.CommNotInitialized, cmnstatus.StatusType.Failure), exceptionMessage);
            }

            AddRequestToIncomingQueue(identifyDeviceSpecifier, identifyRequestAsyncResult);
        }



        protected abstract void ShutdownHsi();

        public void Shutdown()
        {
            if (Initialized == false)
            {
                return;
            }
            // Cleared before any teardown, so a second Shutdown call, including the one from the
            // finalizer, returns early.
            Initialized = false;
            IncomingRequestQueue.Shutdown();
            HsiConfig.HsiConfigurationChanged -= HandleHsiConfigurationChanged;
            // Derived cleanup runs last, after the queue is shut down and configuration changes
            // are no longer delivered.
            ShutdownHsi();
        }

        protected abstract void OnHsiConfigChange(object sender, hsi.EventArgs<hsi.IHsiConfiguration> e);

        private void HandleHsiConfigurationChanged(object sender, hsi.EventArgs<hsi.IHsiConfiguration> e)
        {
            OnHsiConfigChange(sender, e);
        }

        protected void OnHostConnectionEvent(string hostpath, bool status)
        {
            if (_hostConnectionEvent != null)
            {
                // Reports the host path and connection status from HostComm; nothing happens when
                // no handler is subscribed.
                _hostConnectionEvent(hostpath, status);
            }
        }

        protected abstract bool InitializeHsi();

        public void Initialize()
        {
            if (Initialized)
            {
                return;
            }

            // Subscribed before the readiness checks, so configuration changes reach
            // OnHsiConfigChange even when the queue fails to initialize and Initialized stays
            // false.
            HsiConfig.HsiConfigurationChanged += HandleHsiConfigurationChanged;

            // Name comes from the configuration's "Name" key, with string.Empty passed as the
            // fallback.
            Name = HsiConfig.Get<string>("Name", string.Empty);

            // Tell work queue we are alive and operational
            IncomingRequestQueue.Initialize(HsiConfig);

            // If the queue reports it did not start, InitializeHsi is never called and Initialized
            // stays false, so a later Initialize call runs all of these steps again.
            if (IncomingRequestQueue.Initialized == false)
            {
                return;
            }

            // The derived class decides readiness: a false result leaves the instance rejecting
            // queued requests.
            Initialized = InitializeHsi();
        }
        #endregion
    }
}
