/*
 * Keeps a registry that maps a view's runtime type to an activator, which builds a scheduler from
 * a SystemId. Registering a type twice, or unregistering a type that is absent, throws a
 * StatusException. Create looks up the exact runtime type of the given view, calls the matching
 * activator with the view's SystemId, and throws if no activator is registered. A type must
 * therefore be registered before Create is called with a view of that type. Every access to the
 * dictionary happens under a lock on it.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces.PublishSubscribe;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Bootstrapper.Factories
{
    public class DynamicVariableSchedulerFactory : IDynamicVariableSchedulerFactory
    {
        public void RegisterScheduler(Type t, Func<SystemId, IDynamicVariableScheduler> activator)
        {
            lock (_factories)
            {
                if (_factories.ContainsKey(t))
                {
                    throw new StatusException(new ConfigurationStatus($"Duplicate scheduler type registered [{t}]"));
                }

                _factories.Add(t, activator);
            }
        }

        public void UnregisterScheduler(Type t)
        {
            lock (_factories)
            {
                if (!_factories.ContainsKey(t))
                {
                    throw new StatusException(new ConfigurationStatus($"scheduler type not registered [{t}]"));
                }

                _factories.Remove(t);
            }
        }

        public IDynamicVariableScheduler Create(IView configurationSpecifierView)
        {
            Func<SystemId, IDynamicVariableScheduler> activator;
            IDynamicVariableScheduler scheduler = default(IDynamicVariableScheduler);
            bool found;
            lock (_factories)
            {
                // Lookup uses GetType(), so only an exact type match counts: a view whose class
                // derives from a registered type finds no activator and falls through to the
                // throw.
                found = _factories.TryGetValue(configurationSpecifierView.GetType(), out activator);
                if (found)
                {
                    // The activator runs while the lock is held, so a slow activator also holds up
                    // registrations and other Create calls.
                    scheduler = activator(configurationSpecifierView.SystemId);
                }
            }

            if (found)
            {
                return scheduler;
            }

            throw new StatusException(new ConfigurationStatus($"factory not found for dynamic scheduler for view [{configurationSpecifierView.GetType()}]"));
        }

        private readonly Dictionary<Type, Func<SystemId, IDynamicVariableScheduler>> _factories = new Dictionary<Type, Func<SystemId, IDynamicVariableScheduler>>();
    }
}
