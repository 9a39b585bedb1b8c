using Velledex.DeviceUI.UidRenderer.Interfaces;

using System.Collections.Generic;

namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    /// <summary>
    /// Interface to retrieve limits from a given data sources.
    /// </summary>
    public interface ILimitsResolver : IMinMaxChangeCallback
    {
        /// <summary>
        /// Resolves limits from a given source.
        /// </summary>
        /// <param name="source">LowLimit/HighLimit attributes of a graph or scale.</param>
        /// <param name="sid">SID limit values of a variable, as in a variable contains limits.</param>
        /// <returns>Collection of resolved limits.</returns>
        IEnumerable<ILimitViewModel> GetLimits(
            object source, 
            object sid);
    }
}
