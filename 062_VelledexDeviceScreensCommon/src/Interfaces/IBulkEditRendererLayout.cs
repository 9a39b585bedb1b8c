using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// This interface is used to get the UidSpecifier and the ParameterModelListProvider
    /// </summary>
    public interface IBulkEditRendererLayout : IUidRendererLayout
    {
        /// <summary>
        /// To get ParameterListProvider.
        /// </summary>
        IParameterModelListProvider GetParameterListProvider();

        /// <summary>
        /// To get UidSpecifier.
        /// </summary>
        IUidSpecifier GetUidSpecifier();
    }
}
