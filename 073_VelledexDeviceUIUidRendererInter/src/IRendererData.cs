namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// The data an IRendererInfo carries to an IRendererCallback; its kind is given by the info's
    /// CallbackDataType.
    /// </summary>
    public interface IRendererData
    {
    }
}
