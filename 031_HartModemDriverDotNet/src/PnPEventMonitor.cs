/*
 * Watches for COM port plug-and-play arrivals and removals and passes each one to subscribed
 * callbacks. The constructor starts a background thread that creates a hidden notification window
 * and runs its message loop. The constructor then registers that window's handle with
 * DeviceNotifications, and the window reports each port change through OnComPnPChange. Subscribers
 * are kept in two static dictionaries: direct subscriptions are notified first, then follow-up
 * subscriptions. Every callback runs on its own background worker, so a slow subscriber does not
 * hold up the message thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Communication.Hsi.HartModemDriverDotNet;
using Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces;
using Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces.Constants;
using Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces.Specifiers;

internal class PnPEventMonitor : BackgroundWorkerLauncher, IHartDriver, IDisposable
{
    /// <summary>
    /// Static, so the most recently constructed instance's logger serves every instance and the
    /// message thread.
    /// </summary>
    private static ILogger _logger;

    /// <summary>
    /// Written by the message thread before it signals _handleCreated, and read by the constructor
    /// only after that signal.
    /// </summary>
    private static IntPtr _eventHandlerThreadDispatcherInstanceId;

    /// <summary>
    /// Guards _followUpSubscriptions. Where both locks are held, _directLock is taken first and
    /// this one is nested inside it, as in OnComPnPChange.
    /// </summary>
    private static readonly object _followUpLock = new object();
    private static readonly object _directLock = new object();

    private DeviceNotificationWindow _eventHandlingForm;
    /// <summary>
    /// Starts unsignaled. The message thread sets it once the window handle exists.
    /// </summary>
    private readonly ManualResetEvent _handleCreated = new ManualResetEvent(false);
    /// <summary>
    /// Keyed by the id returned from Subscribe. Being static, these dictionaries are shared by all
    /// instances and are nulled by Close.
    /// </summary>
    private static Dictionary<SubscriptionId, SubscribeToPnPEventNotificationSpecifier> _followUpSubscriptions = new Dictionary<SubscriptionId, SubscribeToPnPEventNotificationSpecifier>();
    private static Dictionary<SubscriptionId, SubscribeToPnPEventNotificationSpecifier> _directSubscriptions = new Dictionary<SubscriptionId, SubscribeToPnPEventNotificationSpecifier>();

    /// <exception cref="ArgumentNullException"></exception>
    public PnPEventMonitor(ILogger logger) 
    {
        if (logger == null)
        {
            throw new ArgumentNullException("logger");
        }

        _logger = logger;

        // A background thread does not keep the process alive after the foreground threads end.
        var eventThreadDispatcherThread = new Thread(EventThreadDispatcher)
        {
            Name = "MessageEvents",
            IsBackground = true
        };

        eventThreadDispatcherThread.Start();
        // Blocks until EventThreadDispatcher has created the window. Without this wait, the next
        // line would read the handle before it is set.
        _handleCreated.WaitOne();

        DeviceNotifications.Subscribe(_eventHandlerThreadDispatcherInstanceId);
    }

    private void EventThreadDispatcher(object data)
    {
        // The window is created on this thread so that its handle belongs to the thread that runs
        // its message loop below.
        var eventHandlingForm = new DeviceNotificationWindow(OnComPnPChange, _logger);
        _eventHandlingForm = eventHandlingForm;
        _eventHandlerThreadDispatcherInstanceId = eventHandlingForm.Handle;
        _handleCreated.Set();
        // Pumps messages until the form is closed, so notification callbacks arrive on this
        // thread.
        Application.Run(_eventHandlingForm);
    }

    private void OnComPnPChange(string portName, HartModemPnPEvents trigger)
    {
        lock (_directLock)
        {
            // A subscriber with a null or empty PortName matches every port. For example, an event
            // on "COM3" reaches subscribers for "COM3" and port-less ones, but not those for
            // "COM4". ToList iterates over a snapshot of the values.
            foreach (var specifier in _directSubscriptions.Values.ToList().Where(specifier => (string.IsNullOrEmpty(specifier.PortName) || specifier.PortName == portName)))
            {
                try
                {
                    // The default trigger value is handled as an arrival; any other value is
                    // handled as a removal.
                    if (trigger == default(HartModemPnPEvents))
                    {
                        // Follow-up listeners are notified once, after this loop.
                        StartBackgroundWorker(null, (args) => specifier.Callback.OnComPortArrival(portName), (result) => { });
                    }
                    else
                    {
                        StartBackgroundWorker(null, (args) => specifier.Callback.OnComPortRemoval(portName), (result) => { });
                    }
                }
                catch (Exception ex)
                {
                    var logEntry = new LogEntry(string.Format("An exception occurred while triggering the callback for comport: {0} event: {1}", portName, trigger),
                        new List<string>() { "HartModem" }, null, TraceEventType.Error);
                    logEntry.ExtendedProperties.Add("Exception", ex);
                    _logger.Log(logEntry);
                }
            }

            // For a removal, follow-up listeners are notified through OnDeparture.
            if (trigger != default(HartModemPnPEvents))
            {
                // Called while _directLock is still held, so OnDeparture's _followUpLock is nested
                // in the same order as below.
                OnDeparture(portName);
                return;
            }

            // For an arrival, follow-up listeners get OnComPortArrival here.
            lock (_followUpLock)
            {
                foreach (var specifier in _followUpSubscriptions.Values.ToList().Where(specifier => (string.IsNullOrEmpty(specifier.PortName) || specifier.PortName == portName)))
                {
                    try
                    {
                        StartBackgroundWorker(null, (args) => specifier.Callback.OnComPortArrival(portName), (result) => { });
                    }
                    catch (Exception ex)
                    {
                        var logEntry = new LogEntry(string.Format("An exception occurred while triggering the callback for comport: {0}", portName),
                            new List<string>() { "HartModem" }, null, TraceEventType.Error);
                        logEntry.ExtendedProperties.Add("Exception", ex);
                        _logger.Log(logEntry);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fans out an arrival to follow-up subscriptions matching the port, each on its own worker.
    /// </summary>
    private void OnArrival(string portName)
    {
        // Same port filter and snapshot as in OnComPnPChange. Each matching follow-up callback
        // receives OnComPortArrival on its own worker.
        lock (_followUpLock)
        {
            foreach (var specifier in _followUpSubscriptions.Values.ToList().Where(specifier => (string.IsNullOrEmpty(specifier.PortName) || specifier.PortName == portName)))
            {
                try
                {
                    StartBackgroundWorker(null, (args) => specifier.Callback.OnComPortArrival(portName), (result) => { });
                }
                catch (Exception ex)
                {
                    var logEntry = new LogEntry(string.Format("An exception occurred while triggering the callback for comport: {0}", portName),
                        new List<string>() { "HartModem" }, null, TraceEventType.Error);
                    logEntry.ExtendedProperties.Add("Exception", ex);
                    _logger.Log(logEntry);
                }
            }
        }
    }

    /// <summary>
    /// Removal counterpart of OnArrival. It is called when a port is removed.
    /// </summary>
    private void OnDeparture(string portName)
    {
        // Mirrors OnArrival but calls OnComPortRemoval. It runs after the direct subscribers for
        // the same removal have had their workers started.
        lock (_followUpLock)
        {
            foreach (var specifier in _followUpSubscriptions.Values.ToList().Where(specifier => (string.IsNullOrEmpty(specifier.PortName) || specifier.PortName == portName)))
            {
                try
                {
                    StartBackgroundWorker(null, (args) => specifier.Callback.OnComPortRemoval(portName), (result) => { });
                }
                catch (Exception ex)
                {
                    var logEntry = new LogEntry(string.Format("An exception occurred while triggering the callback for comport: {0}", portName),
                        new List<string>() { "HartModem" }, null, TraceEventType.Error);
                    logEntry.ExtendedProperties.Add("Exception", ex);
                    _logger.Log(logEntry);
                }
            }
        }
    }

    /// <summary>
    /// Chooses the dictionary from options: any non-default value stores a follow-up subscription,
    /// and the default stores a direct one. The returned id is the only handle the caller has for
    /// Unsubscribe.
    /// </summary>
    public SubscriptionId Subscribe(SubscribeToPnPEventNotificationSpecifier specifier, NotificationOptions options)
    {
        if (specifier == null)
        {
            throw new ArgumentNullException("specifier");
        }

        var subscription = new SubscriptionId();

        if (options != default(NotificationOptions))
        {
            lock (_followUpLock)
            {
                _followUpSubscriptions.Add(subscription, specifier);
            }
        }
        else
        {
            lock (_directLock)
            {
                _directSubscriptions.Add(subscription, specifier);
            }
        }

        return subscription;
    }

    /// <exception cref="ArgumentNullException"></exception>
    public void Unsubscribe(SubscriptionId subscriptionId)
    {
        // The caller does not say which dictionary holds the id, so both are checked. An id found
        // in neither is ignored without error.
        if (subscriptionId == null)
        {
            throw new ArgumentNullException("subscriptionId");
        }

        // The locks are taken one after the other rather than nested, so this cannot take them in
        // the opposite order to OnComPnPChange.
        lock (_directLock)
        {
            if (_directSubscriptions.ContainsKey(subscriptionId))
            {
                _directSubscriptions.Remove(subscriptionId);
            }
        }

        lock (_followUpLock)
        {
            if (_followUpSubscriptions.ContainsKey(subscriptionId))
            {
                _followUpSubscriptions.Remove(subscriptionId);
            }
        }
    }

    public void Dispose()
    {
        this.Close(true);
    }

    private void Close(bool disposing)
    {
        if (disposing)
        {
            // Notifications are cleaned up before the subscriber tables are emptied.
            DeviceNotifications.CleanUp();

            lock (_followUpLock)
            {
                if (_followUpSubscriptions != null)
                {
                    _followUpSubscriptions.Clear();
                    // After this, the static dictionary is null for every instance, not just this
                    // one.
                    _followUpSubscriptions = null;
                }
            }

            lock (_directLock)
            {
                if (_directSubscriptions != null)
                {
                    _directSubscriptions.Clear();
                    _directSubscriptions = null;
                }
            }

            if (this._eventHandlingForm != null)
            {
                // Closing the form ends Application.Run, which lets the message thread finish.
                this._eventHandlingForm.Close();
                this._eventHandlingForm = null;
            }
        }
    }
}
