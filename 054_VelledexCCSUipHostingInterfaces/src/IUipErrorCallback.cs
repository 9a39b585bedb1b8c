namespace Velledex.CCS.UipHosting.Interfaces
{
    using System.Threading.Tasks;
    /// <summary>
    /// A callback when encountering an error while the UIP is in progress. This callback execute if its the UipBroker Hosting has encounter their error.    
    /// </summary>
    public interface IUipErrorCallback
    {
        /// <summary>
        /// callback of the error encounter in the UipBroker
        /// </summary>
        /// <param name="uipErrorNotification">Uip Error Information</param>
        /// <returns>Task</returns>
        Task OnUipErrorAsync(IUipErrorInformation uipErrorNotification);
    }
}
