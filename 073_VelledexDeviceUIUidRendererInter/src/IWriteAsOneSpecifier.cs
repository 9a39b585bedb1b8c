/*
 * Bundles what a write-as-one window needs: the parameter node, its change notification callback,
 * and the renderer behavior.
 */
using Velledex.CCS.Client.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public interface IWriteAsOneSpecifier
    {
        IParameterBase UidNode { get; }

        IParameterValueChangeNotificationCallback ParameterChangeNotificationCallback { get; }

        IRendererBehavior RendererBehavior { get; }
    }
}
