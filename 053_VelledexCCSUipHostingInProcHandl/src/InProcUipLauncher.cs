/*
 * Opens UIP handler windows keyed by device SystemId, reusing and focusing an already open handler
 * for the same device instead of creating a second one. New handlers come from the injected
 * handler factory and are stored in a concurrent dictionary owned by this launcher instance, so
 * reuse applies only to launches through the same launcher. Each handler is given this launcher,
 * and OnUipWindowExit removes a device's entry so the next launch creates a fresh handler. Both
 * LaunchAsync overloads work synchronously and report failures through the returned result instead
 * of throwing.
 */
using System;
using System.Diagnostics;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.UipHosting.InProc.Handler.Logging;
using Velledex.CCS.UipHosting.Interfaces;

namespace Velledex.CCS.UipHosting.InProc.Handler
{
    public class InProcUipLauncher : IUipLauncher
    {
        private readonly ILogger _logger;
        private readonly IUipHandlerFactory _uipHandlerFactory;
        /// <summary>
        /// One handler per device; entries are added only by the LaunchAsync overloads and removed
        /// only by OnUipWindowExit.
        /// </summary>
        private readonly ConcurrentDictionary<SystemId, InProcUipHandler> _uipWindows = new ConcurrentDictionary<SystemId, InProcUipHandler>();
        private readonly ILockManagerFactory _lockManagerFactory;

        public InProcUipLauncher(IUipHandlerFactory uipHandlerFactory, ILogger logger, ILockManagerFactory lockManagerFactory)
        {
            if (uipHandlerFactory == null)
            {
                throw new ArgumentNullException("uipHandlerFactory");
            }
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            if (lockManagerFactory == null)
            {
                throw new ArgumentNullException("lockManagerFactory");
            }

            _logger = logger;
            _uipHandlerFactory = uipHandlerFactory;
            _lockManagerFactory = lockManagerFactory;
        }

        /// <summary>
        /// A lock manager is taken from the factory for each newly created handler; when the device
        /// already has a handler, no lock manager is created.
        /// </summary>
        public Task<LaunchUipResult> LaunchAsync(LaunchUipSpecifier launchUipSpecifier, object state)
        {
            LaunchUipResult result = null;
            InProcUipHandler uipWindow;

            try
            {
                // For an existing entry the same handler is returned with a success status and
                // focused, so the specifier's context, label and launch source are not applied to
                // it.
                if (_uipWindows.TryGetValue(launchUipSpecifier.DeviceId, out uipWindow))
                {
                    result = new LaunchUipResult(uipWindow, new Status(UipErrorCodes.Success, StatusType.Success, true), state);
                    uipWindow.SetFocus();
                }
                else
                {
                    ILockManager lockManager = _lockManagerFactory.Create();
                    // The cast requires the factory to produce an InProcUipHandler; any other
                    // IUipHandler type throws InvalidCastException, which the catch below turns
                    // into a failed result.
                    uipWindow = (InProcUipHandler)_uipHandlerFactory.Create(launchUipSpecifier.DeviceId,
                        launchUipSpecifier.UipInformation.Id, launchUipSpecifier.UipContext, launchUipSpecifier.CallContext,
                        launchUipSpecifier.Label,
                        launchUipSpecifier.LaunchSource, lockManager, this);

                    result = new LaunchUipResult(uipWindow, new Status(UipErrorCodes.Success, StatusType.Success, true), state);

                    if (result.Status.IsSuccessful)
                    {
                        // TryAdd returns false without replacing anything if the key is already
                        // present, leaving the earlier handler as the tracked one.
                        _uipWindows.TryAdd(launchUipSpecifier.DeviceId, uipWindow);
                    }
                    else
                    {
                        _logger.Log(new InProcUipHostingLogEntry("UIP window did not launch successfully.", TraceEventType.Error));
                    }
                }
            }
            catch (Exception e)
            {
                InProcUipHostingLogEntry entry = new InProcUipHostingLogEntry("An exception occurred while processing the Launch method!", TraceEventType.Error);
                entry.ExtendedProperties.Add("Exception", e);
                _logger.Log(entry);
                // Any exception is logged with the exception attached under the key "Exception"
                // and replaced by a result with no handler and UnknownError, so callers never
                // receive a faulted task.
                result = new LaunchUipResult(null, new Status(UipErrorCodes.UnknownError, StatusType.Success, false), state);
            }

            // Task.FromResult returns an already completed task; nothing here runs asynchronously.
            return System.Threading.Tasks.Task.FromResult<LaunchUipResult>(result);
        }

        /// <summary>
        /// Same flow as the other overload, except a new handler uses the caller's
        /// internalLockManager instead of one from the factory; for a device that already has a
        /// handler, internalLockManager is not used.
        /// </summary>
        public Task<LaunchUipResult> LaunchAsync(LaunchUipSpecifier launchUipSpecifier, object state, ILockManager internalLockManager)
        {
            LaunchUipResult result = null;
            InProcUipHandler uipWindow;

            try
            {
                if (_uipWindows.TryGetValue(launchUipSpecifier.DeviceId, out uipWindow))
                {
                    result = new LaunchUipResult(uipWindow, new Status(UipErrorCodes.Success, StatusType.Success, true), state);
                    uipWindow.SetFocus();
                }
                else
                {
                    uipWindow = (InProcUipHandler)_uipHandlerFactory.Create(launchUipSpecifier.DeviceId,
                        launchUipSpecifier.UipInformation.Id, launchUipSpecifier.UipContext, launchUipSpecifier.CallContext,
                        launchUipSpecifier.Label,
                        launchUipSpecifier.LaunchSource, internalLockManager, this);

                    result = new LaunchUipResult(uipWindow, new Status(UipErrorCodes.Success, StatusType.Success, true), state);

                    if (result.Status.IsSuccessful)
                    {
                        _uipWindows.TryAdd(launchUipSpecifier.DeviceId, uipWindow);
                    }
                    else
                    {
                        _logger.Log(new InProcUipHostingLogEntry("UIP window did not launch successfully.", TraceEventType.Error));
                    }
                }
            }
            catch (Exception e)
            {
                InProcUipHostingLogEntry entry = new InProcUipHostingLogEntry("An exception occurred while processing the Launch method!", TraceEventType.Error);
                entry.ExtendedProperties.Add("Exception", e);
                _logger.Log(entry);
                result = new LaunchUipResult(null, new Status(UipErrorCodes.UnknownError, StatusType.Success, false), state);
            }

            return System.Threading.Tasks.Task.FromResult<LaunchUipResult>(result);
        }

        /// <summary>
        /// An unknown SystemId is ignored: TryRemove returns false and nothing is logged. Only the
        /// dictionary entry is dropped; the handler itself is not touched here.
        /// </summary>
        public void OnUipWindowExit(SystemId systemId)
        {
            InProcUipHandler uipWindow;
            if (_uipWindows.TryRemove(systemId, out uipWindow))
            {
                _logger.Log(new InProcUipHostingLogEntry("Successfully removed the UipWindow from the list...", TraceEventType.Information));
            }
        }
    }
}
