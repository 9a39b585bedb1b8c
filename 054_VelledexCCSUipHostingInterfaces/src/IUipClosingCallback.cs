namespace Velledex.CCS.UipHosting.Interfaces
{
    using System.Threading.Tasks;
    using Velledex.CCS.Common.Data;
    using Velledex.CCS.Common.Status;
    /// <summary>
    /// A closing callback for a uip based on UipHandle., uses SystemId and UipInstanceId.
    /// </summary>
    public interface IUipClosingCallback
    {
        /// <summary>
        /// callback on UIP closing. Called by Uip launcher.
        /// </summary>
        /// <param name="systemId">Device Id.</param>
        /// <param name="uipInstanceId">Uip Instance Id.</param>
        /// <returns>Task.</returns>
        Task<Status> OnUipClosingAsync(SystemId systemId, IUipInstanceId uipInstanceId);
    }
}
