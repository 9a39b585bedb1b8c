using Velledex.CCS.Client.Interfaces.Results;

namespace Velledex.CCS.Client.Interfaces
{
    /// <summary>
    /// This interface defines control functions used to control access to system elements.
    /// </summary>
    public interface IAccessControl : IBaseNode, IModel
    {
        /// <summary>
        /// This method allows a user to enter an edit mode of the entire system.  A user will receive a token
        /// that must be sent back to the system to release the edit mode and to activate new changes.
        /// </summary>
        /// <returns>
        /// Status of the invoked method and returned token on success
        /// </returns>
        SingleResult<string> EnterEditMode();

        /// <summary>
        /// This method allows a user to exit an edit mode of the entire system.
        /// </summary>
        /// <param name="reason">Reason of the exit</param>
        /// <returns>Exit edit mode result structure.</returns>
        ExitEditModeResult ExitEditMode(string reason);

        /// <summary>
        /// This method allows a user to abort an edit mode of the entire system.
        /// </summary>
        /// <returns>
        /// Status of the invoked method and aborted token on success
        /// </returns>
        SingleResult<string> AbortEditMode();

        /// <summary>
        /// This method can be called by a user to initiate a client-driven lock.
        /// </summary>
        /// <returns>
        /// Status of the invoked method and client-driven lock token on success
        /// </returns>
        SingleResult<string> InitLock();

        /// <summary>
        /// This method can be called by a user to terminates a client-driven lock.
        /// </summary>
        /// <returns>
        /// Status of the invoked method and client-driven lock token on success
        /// </returns>
        SingleResult<string> ExitLock();
    }
}
