using System.Collections.Generic;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.PublishSubscribe;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.Interfaces.ConfigChangeMonitor
{
    /// <summary>
    /// Provides an interface to handling DataNotification callbacks from the EddEngine, for configuration assessment.
    /// </summary>
    public interface IConfigChangeMonitor : IDataNotification
    {
        /// <summary>
        /// Handles the data notification for value changed events 
        /// </summary>
        /// <param name="valueChangedEvent">Represents the event arguments for value changed event, This helps in obtaining the parameter, index, name and the new value of the nested variable.</param>
        /// <param name="notificationService">The velledex notification service</param>
        /// <param name="deviceWorkspace">The device workspace</param>
        /// <param name="context">The Call Contex</param>
        /// <returns>Returns a list containing identifiers of items whose value has changed.</returns>
        List<ReferenceIdentifier> HandleValueChanged(ValueChangedEventArgs valueChangedEvent, INotificationService notificationService, IDeviceWorkspace deviceWorkspace, CallHandleContext context);
    
        /// <summary>
        /// Initialize the ConfigChange monitor
        /// </summary>
        /// <param name="dynamicVarScheduler">Dynamic variable scheduler</param>
        /// <param name="eddService">Edd service</param>
        /// <param name="view">View</param>
        void Initialize(IDynamicVariableScheduler dynamicVarScheduler, IEddService eddService, IView view);

        /// <summary>
        /// Update the ConfigChange monitor
        /// </summary>
        void Update();

        /// <summary>
        /// Dispose the ConfigChange monitor
        /// </summary>
        void Dispose();
    }
}
