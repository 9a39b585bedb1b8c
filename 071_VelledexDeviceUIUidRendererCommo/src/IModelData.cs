namespace Velledex.DeviceUI.UidRenderer.Common
{
    /// <summary>
    /// Content that carries model data instead of a layout; a container does not lay out such
    /// content when it is published.
    /// </summary>
    public interface IModelData
    {
    }
}
