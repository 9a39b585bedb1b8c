/*
 * Keeps a registry of HSI configurations in front of a factory: each create, get and remove checks
 * its specifier and data for null, then hands the work to the factory. After a successful create
 * or remove it notifies subscribers through one of two events. The events keep their own delegate
 * fields, changed with lock-free compare-and-swap loops so that subscribing from several threads
 * at once is safe.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.HsiServices.Interfaces;

namespace Velledex.CCS.Communication.Hsi.Common
{
    public class HsiConfigurations : IHsiConfigurations
    {
        /// <summary>
        /// Holds every stored configuration; this class keeps none of its own, so lookups and
        /// removals reflect only what the factory holds.
        /// </summary>
        private readonly IHsiConfigurationFactory factory;
        private EventHandler<EventArgs<IHsiConfiguration>> hsiConfigurationCreated;
        private EventHandler<EventArgs<HsiInstanceSpecifier>> hsiConfigurationRemoved;

        /// <summary>
        /// HSI Configuration Created Event.
        /// </summary>
        public event EventHandler<EventArgs<IHsiConfiguration>> HsiConfigurationCreated
        {
            add
            {
                EventHandler<EventArgs<IHsiConfiguration>> oldHandler;
                EventHandler<EventArgs<IHsiConfiguration>> newHandler;
                // Delegates are immutable, so Combine builds a new list; the swap succeeds only if
                // the field still holds the value just read, otherwise another thread changed it
                // and the loop retries, so no concurrent subscription is lost.
                do
                {
                    oldHandler = this.hsiConfigurationCreated;
                    newHandler = (EventHandler<EventArgs<IHsiConfiguration>>)Delegate.Combine(oldHandler, value);
                }
                while (Interlocked.CompareExchange(
                          ref this.hsiConfigurationCreated, newHandler, oldHandler) != oldHandler);
            }
            // Mirrors add: Delegate.Remove drops the last occurrence of the handler, leaves the
            // list as it is if the handler is absent, and yields null once the last handler is
            // removed.
            remove
            {
                EventHandler<EventArgs<IHsiConfiguration>> oldHandler;
                EventHandler<EventArgs<IHsiConfiguration>> newHandler;
                do
                {
                    oldHandler = this.hsiConfigurationCreated;
                    newHandler = (EventHandler<EventArgs<IHsiConfiguration>>)Delegate.Remove(oldHandler, value);
                }
                while (Interlocked.CompareExchange(
                          ref this.hsiConfigurationCreated, newHandler, oldHandler) != oldHandler);
            }
        }

        /// <summary>
        /// HSI Configuration Removed Event.
        /// </summary>
        public event EventHandler<EventArgs<HsiInstanceSpecifier>> HsiConfigurationRemoved
        {
            // Same compare-and-swap pattern as the created event, applied to the removed-event
            // field.
            add
            {
                EventHandler<EventArgs<HsiInstanceSpecifier>> oldHandler;
                EventHandler<EventArgs<HsiInstanceSpecifier>> newHandler;
                do
                {
                    oldHandler = this.hsiConfigurationRemoved;
                    newHandler = (EventHandler<EventArgs<HsiInstanceSpecifier>>)Delegate.Combine(oldHandler, value);
                }
                while (Interlocked.CompareExchange(
                          ref this.hsiConfigurationRemoved, newHandler, oldHandler) != oldHandler);
            }
            remove
            {
                EventHandler<EventArgs<HsiInstanceSpecifier>> oldHandler;
                EventHandler<EventArgs<HsiInstanceSpecifier>> newHandler;
                do
                {
                    oldHandler = this.hsiConfigurationRemoved;
                    newHandler = (EventHandler<EventArgs<HsiInstanceSpecifier>>)Delegate.Remove(oldHandler, value);
                }
                while (Interlocked.CompareExchange(
                          ref this.hsiConfigurationRemoved, newHandler, oldHandler) != oldHandler);
            }
        }

        /// <summary>
        /// HSI Configurations Constructor.
        /// </summary>
        public HsiConfigurations(IHsiConfigurationFactory factory)
        {
            this.factory = factory;
        }

        /// <summary>
        /// Creates a new Hsi Configuration.
        /// </summary>
        public IHsiConfiguration CreateConfig(HsiInstanceSpecifier hsiInstanceSpec, HsiConfigurationData hsiConfigurationData)
        {
            if (hsiInstanceSpec == null)
            {
                throw new ArgumentNullException(nameof(hsiInstanceSpec));
            }

            if (hsiConfigurationData == null)
            {
                throw new ArgumentNullException(nameof(hsiConfigurationData));
            }

            // The event is raised only after the factory returns, so if AddConfig throws,
            // subscribers hear nothing; they receive the exact object the factory returned.
            IHsiConfiguration addedConfig = this.factory.AddConfig(hsiInstanceSpec, hsiConfigurationData);

            this.OnHsiConfigurationCreated(new EventArgs<IHsiConfiguration>(addedConfig));

            return addedConfig;
        }

        /// <summary>
        /// Gets a Hsi COnfiguration.
        /// </summary>
        public IHsiConfiguration GetConfig(HsiInstanceSpecifier hsiInstanceSpec)
        {
            if (hsiInstanceSpec == null)
            {
                throw new ArgumentNullException(nameof(hsiInstanceSpec));
            }

            // A lookup raises no event; what comes back for an unknown specifier is decided by the
            // factory.
            return this.factory.GetConfig(hsiInstanceSpec);
        }

        /// <summary>
        /// Removes an instance of a Hsi Configuration.
        /// </summary>
        public void RemoveConfig(HsiInstanceSpecifier hsiInstanceSpec)
        {
            if (hsiInstanceSpec == null)
            {
                throw new ArgumentNullException(nameof(hsiInstanceSpec));
            }

            // Removal runs before notification, so handlers see the configuration already gone;
            // the event carries only the specifier, not the removed configuration.
            this.factory.RemoveConfig(hsiInstanceSpec);
            this.OnHsiConfigurationRemoved(new EventArgs<HsiInstanceSpecifier>(hsiInstanceSpec));
        }

        public void OnHsiConfigurationCreated(EventArgs<IHsiConfiguration> e)
        {
            // Copying the field first means a concurrent unsubscribe that sets it to null cannot
            // land between the check and the call; handlers run on the caller's thread, and an
            // exception from one reaches the CreateConfig caller after the factory has already
            // stored the configuration.
            EventHandler<EventArgs<IHsiConfiguration>> handler = this.hsiConfigurationCreated;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public void OnHsiConfigurationRemoved(EventArgs<HsiInstanceSpecifier> e)
        {
            // Same local copy as the created event; a handler exception reaches the RemoveConfig
            // caller after the removal has already happened.
            EventHandler<EventArgs<HsiInstanceSpecifier>> handler = this.hsiConfigurationRemoved;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
