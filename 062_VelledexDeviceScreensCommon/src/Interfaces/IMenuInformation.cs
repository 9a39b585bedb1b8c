/*
 * Pairs a menu source type with the top-level functional group it describes.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface IMenuInformation
    {
        MenuSourceType SourceType { get; }

        ITopLevelFunctionalGroup TopLevelFunctionalGroup { get; }
    }
}
