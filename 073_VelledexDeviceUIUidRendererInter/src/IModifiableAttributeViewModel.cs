using Velledex.CCS.Client.Interfaces.Data;
using Status = Velledex.CCS.Common.Status.Status;
using System.Threading.Tasks;

namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// Defines the behaviours for the modifiable attributes  e.g ValueAttribute.
    /// </summary>
    public interface IModifiableAttributeViewModel : IAttributeViewModel,
                                                     IAttributeStatus,
                                                     INotifyValueChange
    {
        /// <summary>
        /// Sets the Attribute Value.
        /// </summary>
        /// <returns>Returns an instance of <see cref="Status"/></returns>
        Task<Status> SetDataAsync(AttributeValue value);
    }
}
