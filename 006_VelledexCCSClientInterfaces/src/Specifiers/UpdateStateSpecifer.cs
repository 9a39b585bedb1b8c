using Velledex.CCS.Common.Actions;

namespace Velledex.CCS.Client.Interfaces.Specifiers
{
    /// <summary>
    /// To be used when making method calls that are actions with no additional inputs.
    /// </summary>
    public class UpdateStateSpecifer : BaseActionSpecifier
    {
        /// <summary>
        /// Constructor used to make an UpdateStateSpecifer.
        /// </summary>
        /// <param name="actionId">Unique identifier of this action.</param>
        /// <param name="callSequenceNumber">Unique identifier of this method call, increments each method call on the device starting at 0.</param>
        /// <param name="actionStateEnum">Enum to indicate proceed or abort action type.</param>
        /// <param name="clientState">Client state object which is return in the selection response to this request. The client can use this to hold state information.</param>
        /// <param name="additionalActionInformation">Interface to be used for returning APA specific information with the request/response pair.</param>
        public UpdateStateSpecifer(ActionId actionId, uint callSequenceNumber, ActionStateEnum actionStateEnum, object clientState, IAdditionalActionInformation additionalActionInformation) :
                                        base(actionId, callSequenceNumber, actionStateEnum, clientState, additionalActionInformation)
        {
        }
    }
}
