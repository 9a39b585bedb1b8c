/*
 * Extends node view information with a read-only parent root IUidBase property.
 */
using Velledex.CCS.Client.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// IUidNodeViewInformationViewModel
    /// </summary>
    public interface IUidNodeViewInformationViewModel : INodeViewInformationViewModel
    {
        IUidBase ParentRootUidBase { get; }
    }
}
