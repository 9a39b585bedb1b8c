using Velledex.CCS.Client.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    /// <summary>
    /// Interface defining access to parameter data point factory,
    /// which serves as the factory to create instances of <see cref="IParameterDataPoint"/>.
    /// </summary>
    public interface IParameterDataPointFactory
    {
        /// <summary>
        /// Creates a instance of <see cref="IParameterDataPoint"/>
        /// </summary>
        /// <param name="uidParameter">The uid parameter that the <see cref="IParameterDataPoint"/> represents.</param>
        /// <returns>An instance of <see cref="IParameterDataPoint"/>.</returns>
        IParameterDataPoint Create(IUidParameter uidParameter);
    }
}
