namespace Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces
{
    /// <summary>
    /// Interface for Client-Subsystem specific internal settings. *** THESE ARE NOT USER-VISIBLE SETTINGS.  ***
    /// </summary>
    /// <remarks>Subsystem owns object, but <c>public</c> visibility allows other internal components to refer to it.</remarks>
    public interface IClientSubsystemSettings
    {
        /// <summary>
        /// Read-only to consumers; the owning subsystem supplies the value, and the name alone
        /// defines its meaning.
        /// </summary>
        bool MediateUidContentPublishBasedOnXmlStringCompare { get; } 
    }
}
