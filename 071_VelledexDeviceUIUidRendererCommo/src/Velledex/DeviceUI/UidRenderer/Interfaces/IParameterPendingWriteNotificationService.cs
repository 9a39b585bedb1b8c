using Velledex.CCS.Common.Data;

namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// Notification service for setting  HasPendingWrite attribute
    /// </summary>
    public interface IParameterPendingWriteNotificationService
    {
        /// <summary>
        /// Axis parameter
        /// </summary>
        IParameterViewModel Parameter { get; }

        /// <summary>
        /// Set pending write flag
        /// </summary>
        /// <param name="hasPendingWrite"></param>
        void SetPendingWriteFlag(bool hasPendingWrite);

        /// <summary>
        /// Get PendingWrite flag
        /// </summary>
        bool HasPendingWrite { get;}
    }
}
