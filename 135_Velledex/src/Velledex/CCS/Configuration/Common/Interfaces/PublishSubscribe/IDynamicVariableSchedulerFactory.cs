using System;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.Interfaces.PublishSubscribe
{
    /// <summary>
    /// Factory of dynamic variable schedulers.
    /// </summary>
    public interface IDynamicVariableSchedulerFactory
    {
        /// <summary>
        /// Registers a <see cref="IDynamicVariableScheduler"/> object based off of a <see cref="IView"/>
        /// </summary>
        /// <param name="t">The type of <see cref="IView"/> to register <see cref="IDynamicVariableScheduler"/> to create.</param>
        /// <param name="activator">Represents an anonymous callback method to get the user code monitors performing dynamic variable conditions checking</param>
        void RegisterScheduler(Type t, Func<SystemId, IDynamicVariableScheduler> activator);

        /// <summary>
        /// Creates an IDynamicVariableScheduler object.
        /// </summary>
        /// <param params="configurationSpecifierView">Tyep of ViewSpecification of IView to retrieve an <see cref="IDynamicVariableScheduler"/> for.</param>
        /// <returns>IDynamicVariableScheduler</returns>
        IDynamicVariableScheduler Create(IView configurationSpecifierView);

        /// <summary>
        /// Unregisters IDynamicVariableScheduler.
        /// </summary>
        /// <param name="t">The type to unregister.</param>
        void UnregisterScheduler(Type t);
    }
}
