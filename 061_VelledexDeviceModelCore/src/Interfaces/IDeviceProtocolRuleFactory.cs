namespace Velledex.DeviceModel.Core.Interfaces
{
    /// <summary>
    /// DeviceProtocolRuleFactory to get device protocol specific rule.
    /// </summary>
    public interface IDeviceProtocolRuleFactory
    {
        /// <summary>
        /// Gets the <see cref="IDeviceProtocolRule"/> by calling the remote factory.
        /// </summary>
        /// <returns><see cref="IDeviceProtocolRule"/></returns>
        IDeviceProtocolRule GetRule();
    }
}
