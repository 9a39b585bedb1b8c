using Velledex.CCS.Client.Interfaces;
using System.Collections.Generic;

namespace Velledex.DeviceScreens.Interfaces
{
    /// <summary>
    /// Parameter Model List
    /// </summary>
    public interface IParameterModelListProvider
    {
        /// <summary>
        /// Gets all parameters.
        /// </summary>
        /// <returns></returns>
        IEnumerable<IParameter> GetAllParameters();
    }
}
