namespace Velledex.CCS.UipHosting.Interfaces
{
    using System.Threading.Tasks;
    using Velledex.CCS.Common.Data;

    /// <summary>
    /// A handler for a UIP.
    /// </summary>
    public interface IUipHandler
    {
        /// <summary>
        /// Gets the device id.
        /// </summary>
        SystemId SystemId { get; }

        /// <summary>
        /// Gets the Uip Instance Id.
        /// </summary>
        IUipInstanceId UipInstanceId { get; }

        /// <summary>
        /// Close the UIP.
        /// </summary>
        /// <returns>A task producing the close result.</returns>
        Task<CloseUipResult> CloseUipAsync();

        /// <summary>
        /// Checks If the UIP can Close.
        /// </summary>
        /// <returns>A task producing Can close or not</returns>
        Task<bool> CanCloseUipAsync();
    }
}
