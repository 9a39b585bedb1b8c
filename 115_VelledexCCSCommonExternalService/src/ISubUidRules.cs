namespace Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces
{
    /// <summary>
    /// Interface for determining whether a given UID type refers to a sub-UID.
    /// </summary>
    public interface ISubUidRules
    {
        /// <summary>
        /// Whether the specified UID type refers to a sub-UID.
        /// </summary>
        bool IsSubUid(UidType uidType);
    }
}
