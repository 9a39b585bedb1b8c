using Velledex.CCS.Client.Interfaces.Specifiers;

namespace Velledex.CCS.Client.Interfaces
{
    /// <summary>
    /// This interface defines a callback which a client must implement to receive responses to an Action.
    /// </summary>
    public interface IActionRequestCallback
    { 
        /// <summary>
        /// This callback method will allow the action state to be updated while the action is being executed.
        /// </summary>
        /// <param name="updateStateSpecifer">State information to be sent to the user.</param>
        void UpdateState(UpdateStateSpecifer updateStateSpecifer);

        /// <summary>
        /// This callback method is used to make an information request from the user.
        /// </summary>
        /// <param name="specifier">Specifier for the information request.</param>
        void InfoRequest(InfoRequestSpecifier specifier);

        /// <summary>
        /// This callback method is used to request the user to acknowledge an information request.
        /// </summary>
        /// <param name="specifier">Specifier for the acknowledgment request.</param>
        void AcknowledgementRequest(AcknowledgementRequestSpecifier specifier);

        /// <summary>
        /// This callback method is used to request the user to wait a period of time between steps.
        /// </summary>
        /// <param name="specifier">Specifier for the delay request.</param>
        void DelayRequest(DelayRequestSpecifier specifier);

        /// <summary>
        /// This callback method is used to request the user to select a single result from several options.
        /// </summary>
        /// <param name="specifier">Specifier for the selection request.</param>
        void SelectionRequest(SelectionRequestSpecifier specifier);

        /// <summary>
        /// This callback method is used to request a new input parameter value from the user.
        /// </summary>
        /// <param name="specifier">Specifier for the input parameter request.</param>
        void InputParameterRequest(InputParameterRequestSpecifier specifier);

        /// <summary>
        /// This callback method is used to request that the user manually perform an action.
        /// </summary>
        /// <param name="specifier">Specifier for the input local request.</param>
        void InputLocalRequest(InputLocalRequestSpecifier specifier);

        /// <summary>
        /// This callback method is used to request that UIDs to be sent
        /// </summary>
        /// <param name="specifier">The UID request specifier</param>
        void UidRequest(UidRequestSpecifier specifier);
    }
}
