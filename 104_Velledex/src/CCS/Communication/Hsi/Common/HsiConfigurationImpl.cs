using System;
using System.Collections.Generic;
using System.Threading;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.HsiServices.Interfaces;

namespace Velledex.CCS.Communication.Hsi.Common
{
    /// <summary>
    /// Implements a HSI configuration.
    /// This class is thread safe (for thread safety in accessing the configuration data).
    /// </summary>
    public class HsiConfigurationImpl : IHsiConfiguration
    {
        /// <summary>
        /// This lock is static, so all instances share it. It guards only the swap of the data
        /// reference, not reads or writes inside the dictionary.
        /// </summary>
        private static readonly object ThreadSafetyLock = new object();

        private HsiConfigurationData hsiConfigurationData;
        private EventHandler<EventArgs<IHsiConfiguration>> hsiConfigurationChangedEvent;
        private HsiInstanceSpecifier hsiInstanceSpec;

        /// <summary>
        /// Gets the value of an element of the HSI configuration data, specified by its key.
        /// </summary>
        /// <param name="key">Key to find in configuration data dictionary.</param>
        /// <param name="defaultValue">The default value to return if the element is not found in the configuration data dictionary.</param>
        /// <returns>Element in configuration data dictionary corresponding to <paramref name="key"/>, or default value if not found.</returns>
        /// <exception cref="InvalidCastException">Raised if a matching element is found in the dictionary, but its value cannot be cast to the specified type.</exception>
        /// <remarks>
        /// Threads wishing to guarantee they have accessed the latest value of the data item should use locks before getting
        /// the value, for example:
        /// <code>
        /// string operatingMode;
        /// object ThreadSafetyLock = new object();
        /// lock(ThreadSafetyLock)
        /// {
        ///   operatingMode = (string)HsiConfiguration.Get("OperatingMode", "Unknown");
        /// }
        /// </code>
        /// </remarks>
        public T Get<T>(string key, T defaultValue = default)
        {
            T value;
            object valueAsObject;
            // A missing key returns defaultValue. A stored value that cannot be cast to T throws
            // InvalidCastException. A stored null unboxed to a value type T throws
            // NullReferenceException.
            if (this.hsiConfigurationData.TryGetValue(key, out valueAsObject))
            {
                value = (T)valueAsObject;
            }
            else
            {
                value = defaultValue;
            }
            return value;
        }

        /// <summary>
        /// Occurs when the configuration has changed.
        /// </summary>
        public event EventHandler<EventArgs<IHsiConfiguration>> HsiConfigurationChanged
        {
            // Lock-free subscribe. The combined delegate is built from a snapshot and written only
            // if the field still holds that snapshot; otherwise the loop retries. Delegates are
            // immutable, so a stale snapshot is never changed underneath.
            add
            {
                EventHandler<EventArgs<IHsiConfiguration>> oldHandler;
                EventHandler<EventArgs<IHsiConfiguration>> newHandler;
                do
                {
                    oldHandler = this.hsiConfigurationChangedEvent;
                    newHandler = (EventHandler<EventArgs<IHsiConfiguration>>)Delegate.Combine(oldHandler, value);
                }
                while (Interlocked.CompareExchange(
                          ref this.hsiConfigurationChangedEvent, newHandler, oldHandler) != oldHandler);
            }
            remove
            {
                EventHandler<EventArgs<IHsiConfiguration>> oldHandler;
                EventHandler<EventArgs<IHsiConfiguration>> newHandler;
                do
                {
                    oldHandler = this.hsiConfigurationChangedEvent;
                    // Removing a handler that is not subscribed leaves the list unchanged.
                    // Removing the last handler makes the field null.
                    newHandler = (EventHandler<EventArgs<IHsiConfiguration>>)Delegate.Remove(oldHandler, value);
                }
                while (Interlocked.CompareExchange(
                          ref this.hsiConfigurationChangedEvent, newHandler, oldHandler) != oldHandler);
            }
        }

        /// <summary>
        /// Gets the HSI instance specifier for this configuration.
        /// </summary>
        public HsiInstanceSpecifier HsiInstanceSpec
        {
            get
            {
                return this.hsiInstanceSpec;
            }

            private set
            {
                this.hsiInstanceSpec = value;
            }
        }

        /// <summary>
        /// Gets the HSI configuration data.
        /// </summary>
        public HsiConfigurationData HsiConfigurationData
        {
            get
            {
                HsiConfigurationData hsiConfigurationDataCopy;
                // The reference is read under the lock, so a caller gets either the old or the new
                // data object, never a torn value.
                lock (ThreadSafetyLock)
                {
                    hsiConfigurationDataCopy = this.hsiConfigurationData;
                }

                return hsiConfigurationDataCopy;
            }

            private set
            {
                lock (ThreadSafetyLock)
                {
                    this.hsiConfigurationData = value;
                }
            }
        }

        /// <summary>
        /// HsiConfigurationImpl Constructor.
        /// </summary>
        public HsiConfigurationImpl(HsiInstanceSpecifier instanceSpecifier, HsiConfigurationData configurationData)
        {
            if (instanceSpecifier == null)
            {
                throw new ArgumentNullException(nameof(instanceSpecifier));
            }
            if (configurationData == null)
            {
                throw new ArgumentNullException(nameof(configurationData));
            }

            // Both arguments are checked before either is assigned, so a failed construction
            // leaves no partly set instance.
            this.HsiInstanceSpec = instanceSpecifier;
            this.HsiConfigurationData = configurationData;
        }

        /// <summary>
        /// Fires the HSI <see cref=" HsiConfigurationChanged"/> event.
        /// </summary>
        /// <param name="e"> The event arguments.</param>
        public void OnHsiConfigurationChanged(EventArgs<IHsiConfiguration> e)
        {
            // The delegate is read into a local once, so a concurrent unsubscribe that sets the
            // field to null between the check and the call cannot cause a null invocation.
            EventHandler<EventArgs<IHsiConfiguration>> handler = this.hsiConfigurationChangedEvent;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Update the HSI configuration data with a new dictionary, and publish the HSI <see cref=" HsiConfigurationChanged"/> event.
        ///
        /// This method is used when the configuration data has been retrieved and the HSI service should
        /// update itself.
        /// </summary>
        /// <param name="configurationData"> The updated configuration data.</param>
        public void UpdateConfigurationData(HsiConfigurationData configurationData)
        {
            if (configurationData == null)
            {
                throw new ArgumentNullException(nameof(configurationData));
            }

            // The data is replaced before the event fires, so handlers reading the sender see the
            // new values. Handlers run synchronously on the calling thread.
            this.HsiConfigurationData = configurationData;
            this.OnHsiConfigurationChanged(new EventArgs<IHsiConfiguration>(this));
        }
    }
}
