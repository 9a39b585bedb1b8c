/*
 * Bootstraps a renderer for a view rather than for a single node, using critical-parameter host
 * services, and also supplies parameter view model factories.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public interface IParameterListRenderererBootstrapper : IParameterContentBootstrapper
    {
        IUidRenderer Bootstrap(IView view, LayoutFormat layoutFormat, ILogger logger, ICriticalParametersHostServices hostServices, IRendererBehavior rendererBehavior);
    }
}
