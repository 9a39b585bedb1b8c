/*
 * Distributes CDB status indications to subscribers. HardwareStatusIndication is a lazily created
 * singleton that holds a delegate list under a static lock and passes each received status to the
 * delegates. Each CdbStatus registers its own handler with that singleton when constructed and
 * removes it on Dispose or finalization. It re-raises each status as evStatusIndicationReceived,
 * with EvArgsCdbStatus, to its own handlers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CdbServices.CdbHrdwInterfaces;

namespace Velledex.CdbServices.CdbHrdwImplementation
{
    public sealed partial class CdbApiManager
    {
        public sealed class Hardwarestatus
        {
            public Hardwarestatus()
            {
            }
            public class CdbStatus : IHrdwStatus.ICdbStatus, IDisposable
            {
                private event IHrdwStatus.StatusEventHandler StatusEventHandler;
                private readonly object _mThisLock = new object();
                private bool _mDisposed = false;

                public CdbStatus()
                {
                    // The singleton's list holds a delegate to this instance, so the instance
                    // stays reachable, and its finalizer cannot run, until Dispose unregisters it.
                    CdbApiManager.Hardwarestatus.HardwareStatusIndication.InvokeSingleInstance.RegisterForIndication(IndicationReceived);
                }

                ~CdbStatus()
                {
                    Dispose();
                }

                public void Dispose()
                {
                    this._Dispose();
                    GC.SuppressFinalize(this);
                }

                private void _Dispose()
                {
                    // The flag makes repeated Dispose calls, explicit or from the finalizer,
                    // unregister only once.
                    if (_mDisposed)
                        return;

                    CdbApiManager.Hardwarestatus.HardwareStatusIndication.InvokeSingleInstance.UnregisterForIndication(IndicationReceived);
                    _mDisposed = true;
                }

                event IHrdwStatus.StatusEventHandler IHrdwStatus.ICdbStatus.evStatusIndicationReceived
                {
                    add
                    {
                        var logMessage = this.ToString();
                        logMessage += ": Registering for Indication";
                        Log(logMessage, null, TraceEventType.Information, EVerbosity.TRACE_LEVEL_INFORMATION);

                        lock (_mThisLock)
                        {
                            // Removing before adding means a handler added twice receives each
                            // status once.
                            StatusEventHandler -= value;
                            StatusEventHandler += value;
                        }
                    }
                    remove
                    {
                        var logMessage = this.ToString();
                        logMessage += ": Unregistering for Indication";
                        Log(logMessage, null, TraceEventType.Information, EVerbosity.TRACE_LEVEL_INFORMATION);

                        lock (_mThisLock)
                        {
                            StatusEventHandler -= value;
                        }
                    }
                }

                private void IndicationReceived(IHrdwStatus.ECdbStatus status)
                {
                    Log("Status Indication received", null, TraceEventType.Information, EVerbosity.TRACE_LEVEL_CONFIG_REPEAT);
                    // Copying to a local means a handler removed on another thread between the
                    // null check and the call cannot cause a null invocation.
                    var handler = StatusEventHandler;
                    if (handler != null)
                    {
                        handler(this, new IHrdwStatus.EvArgsCdbStatus(status));
                    }
                }
            }

            internal sealed class HardwareStatusIndication
            {
               
                public delegate void HardwareIndicationType(IHrdwStatus.ECdbStatus status);
                private static readonly object MHardwarestatusIndicationLock = new object();
                private static HardwareStatusIndication _mInstance = null;
                private readonly List<HardwareIndicationType> _mlistIndicationSubscriber = new List<HardwareIndicationType>();

                private HardwareStatusIndication()
                {
                }

                public static HardwareStatusIndication InvokeSingleInstance
                {
                    get
                    {
                        lock (MHardwarestatusIndicationLock)
                        {
                            // The instance is created on first access; the lock ensures concurrent
                            // first calls share one instance.
                            return _mInstance ?? (_mInstance = new HardwareStatusIndication());
                        }
                    }
                }

                public void RegisterForIndication(HardwareIndicationType hardwarstatusIndication)
                {
                    // A null delegate is ignored and never enters the list.
                    if (hardwarstatusIndication == null)
                    {
                        return;
                    }
                    lock (MHardwarestatusIndicationLock)
                    {
                        // Duplicates are not filtered, so a delegate registered twice is called
                        // twice per indication.
                        _mlistIndicationSubscriber.Add(hardwarstatusIndication);
                    }
                }

                public void UnregisterForIndication(HardwareIndicationType hardwarstatusIndication)
                {
                    lock (MHardwarestatusIndicationLock)
                    {
                        // List.Remove drops only the first matching delegate and does nothing if
                        // it is absent.
                        _mlistIndicationSubscriber.Remove(hardwarstatusIndication);
                    }
                }
                /// <summary>
                /// Subscribers are called in registration order on the caller's thread. An
                /// exception thrown by one propagates and skips the rest.
                /// </summary>
                public void IndicationReceived(CEvCdbCdbStatusInd cdbStatusInd)
                {
                    var status = cdbStatusInd.m_Status;

                    // The lock is held only while copying the list; subscribers are called
                    // outside the lock, so a handler can unregister without deadlocking.
                    HardwareIndicationType[] subscribers;
                    lock (MHardwarestatusIndicationLock)
                    {
                        subscribers = _mlistIndicationSubscriber.ToArray();
                    }
                    for (var i = 0; i < subscribers.Length; i++)
                    {
                        HardwareIndicationType hardwarstatusIndication;
                        hardwarstatusIndication = subscribers[i];
                        hardwarstatusIndication(status);
                    }
                }
            }
        }
    }
}
