/*
 * Provides a change monitor that does no monitoring: HandleValueChanged returns an empty list, and
 * Initialize, Update and Dispose have empty bodies. It exposes two events, NotifyValueChanged and
 * NotifyValueWritten. Their accessors update backing delegate fields without locks by using a
 * compare-exchange retry loop. Within this class, the protected virtual raisers are the only code
 * that invokes the events, so only a subclass can fire them.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.ConfigChangeMonitor;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.ConfigChangeMonitor
{
    public class NoOpConfigChangeMonitor : IConfigChangeMonitor, IDataNotification
    {
        /// <summary>
        /// Holds the combined NotifyValueChanged handlers; it is null while no handler is attached.
        /// </summary>
        private Action<ValueChangedEventArgs> _valueChanged;
        public event Action<ValueChangedEventArgs> NotifyValueChanged
        {
            add
            {
                // Reads the current delegate and builds the combined one. CompareExchange stores
                // the result only if the field still equals the value that was read. If another
                // thread changed the field in between, the loop retries with the new value, so a
                // concurrent subscription is not lost.
                while (true)
                {
                    var current = _valueChanged;
                    var comb = (Action<ValueChangedEventArgs>) Delegate.Combine(current, value);
                    if (System.Threading.Interlocked.CompareExchange(ref _valueChanged, comb, current) == current)
                        break;
                }
            }
            remove
            {
                while (true)
                {
                    var current = _valueChanged;
                    // Delegate.Remove returns the list unchanged when the handler is not in it,
                    // and returns null when the last handler is removed.
                    var without = (Action<ValueChangedEventArgs>) Delegate.Remove(current, value);
                    if (System.Threading.Interlocked.CompareExchange(ref _valueChanged, without, current) == current)
                        break;

                }

            }
        }

        protected virtual void OnValueChanged(ValueChangedEventArgs e)
        {
            // Copying the field to a local means a concurrent unsubscribe cannot set the delegate
            // to null between the null check and the invoke.
            Action<ValueChangedEventArgs> handler = _valueChanged;
            handler?.Invoke(e);
        }
        /// <summary>
        /// Relay event with the same thread-safe add and remove pattern as NotifyValueChanged.
        /// </summary>
        private Action<ValueChangedEventArgs> _valueChangedRelay;
        public event Action<ValueChangedEventArgs> NotifyValueWritten
        {
            add
            {
                while (true)
                {
                    var current = _valueChangedRelay;
                    var comb = (Action<ValueChangedEventArgs>)Delegate.Combine(current, value);
                    if (System.Threading.Interlocked.CompareExchange(ref _valueChangedRelay, comb, current) == current)
                        break;
                }
            }
            remove
            {
                while (true)
                {
                    var current = _valueChangedRelay;
                    var without = (Action<ValueChangedEventArgs>)Delegate.Remove(current, value);
                    if (System.Threading.Interlocked.CompareExchange(ref _valueChangedRelay, without, current) == current)
                        break;

                }

            }
        }

        /// <summary>
        /// Raises NotifyValueWritten through its own backing field, which is separate from
        /// NotifyValueChanged.
        /// </summary>
        protected virtual void OnValueChangedRelay(ValueChangedEventArgs e)
        {
            Action<ValueChangedEventArgs> handler = _valueChangedRelay;
            handler?.Invoke(e);
        }

        /// <summary>
        /// All arguments are ignored. A new empty list is returned on each call, so a caller that
        /// modifies the list affects no other caller.
        /// </summary>
        public List<ReferenceIdentifier> HandleValueChanged(ValueChangedEventArgs valueChangedEvent, INotificationService notificationService, IDeviceWorkspace deviceWorkspace, CallHandleContext context)
        {
            return new List<ReferenceIdentifier>();
        }

        public void Initialize(IDynamicVariableScheduler dynamicVarScheduler, IEddService eddService, IView view)
        {
        }

        public void Update()
        {
        }

        public void Dispose()
        {
        }
    }
}
