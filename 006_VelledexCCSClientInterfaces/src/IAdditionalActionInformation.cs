using Velledex.CCS.Common.Actions;
using Velledex.CCS.Client.Interfaces.Results;

namespace Velledex.CCS.Client.Interfaces
{
    /// <summary>
    /// This interface defines methods to retrieve additional information
    /// from child classes of IActionRequestSpecifier
    /// </summary>
    public interface IAdditionalActionInformation
    {
        /// <summary>
        /// Method to retrieve Parameter
        /// </summary>
        SingleResult<IParameter> GetParameter();

        /// <summary>
        /// Method to retrieve each Actions ActionTypeEnum
        /// </summary>
        ActionTypeEnum GetActionType();

        /// <summary>
        /// Method to retrieve each Actions Parameter bit
        /// </summary>
        uint GetParameterBit();
    }
}
