/*
 * Maps one untyped object to another, so callers must cast the returned object.
 */
namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    public interface IUiPropertiesProvider
    {
        object UpdateUiProperties(object source);
    }
}
