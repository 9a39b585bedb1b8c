using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace Velledex.DeviceUI.UidRenderer.Common
{
    /// <summary>
    /// value modification from Ui flag service implementation.
    /// </summary>
    public class ParameterValueModificationFromUiFlagService : IModificationFromUiFlagService
    {
        #region Private Properties

        /// <summary>
        /// Flag used to protect Flag Read and write.
        /// </summary>
        private readonly object flagProtect = new object();

        /// <summary>
        /// Flag that indicates parameter is being modified.
        /// </summary>
        private bool isBeingModified;

        #endregion Private Properties

        #region IModificationFromUiFlagService Members

        /// <summary>
        /// API that indicates the value modification is in progress at UI.
        /// </summary>
        /// <returns>true/false</returns>
        public bool IsBeingModified() => isBeingModified;

        /// <summary>
        /// API that sets the flag with the received state.
        /// </summary>
        /// <param name="isBeingModified">state(true/false)</param>
        public void SetModificationFlag(bool isBeingModified)
        {
            // Writes are serialised through flagProtect, but IsBeingModified reads the field
            // without taking this lock.
            bool lockTaken = false;
            try
            {
                // Monitor.Enter with lockTaken lets the finally block release the lock only if it
                // was actually acquired, even if an exception interrupts the entry.
                Monitor.Enter(flagProtect, ref lockTaken);
                this.isBeingModified = isBeingModified;
            }
            finally
            {
                // Exiting a monitor that was never entered would throw, so the release is guarded
                // by lockTaken.
                if (lockTaken)
                {
                    Monitor.Exit(flagProtect);
                }
            }
        }

        #endregion IModificationFromUiFlagService Members
    }
}
