using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Contexts;

namespace Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces
{
    /// <summary>
    /// Interface representing an object that modifies a MENU_ITEM's ACTIONS attribute value.
    /// The modifier object is per device and might contain device-specific values.
    /// </summary>
    public interface IActionModifier
    {
        /// <summary>
        /// Modifies the ACTIONS attribute value for the specified action reference ID.
        /// </summary>
        /// <param name="actionRefId">The action reference ID, typically associated with a MENU_ITEM.</param>
        /// <param name="callContext">Request context.</param>
        /// <param name="definition">The original ACTIONS attribute XML string.</param>
        /// <returns>If the original definition needs to be modified, a modified ACTIONS attribute XML string; otherwise "".</returns>
        string Modify(DdItemReferenceIdentifier actionRefId, CallContext callContext, string definition);
    }
}
