using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// This class defines the interface for the bootstrapper.
    /// </summary>
    public interface IRendererBootstrapper : IParameterContentBootstrapper, IMainItemContentBootstrapper
    {
        /// <summary>
        /// This method bootstraps a renderer for the passed in uid.
        /// </summary>
        IUidRenderer Bootstrap(IUidBase uid, LayoutFormat layoutFormat, ILogger logger, IHostServices hostServices, IRendererBehavior rendererBehavior);

        /// <summary>
        /// This method bootstraps a renderer for a parameter to be rendered in write as one format.
        /// </summary>
        /// <param name="parameterChangeNotificationCallback">This callback for notification from write as one (WAO) parameter items to its WAO container.</param>
        IUidRenderer BootstrapWriteAsOne(IParameterBase uid, LayoutFormat layoutFormat, ILogger logger, IHostServices hostServices, IRendererBehavior rendererBehavior, IParameterValueChangeNotificationCallback parameterChangeNotificationCallback);

        /// <summary>
        /// This method bootstraps a renderer for the passed in uid.
        /// </summary>
        IUidRenderer Bootstrap(IUid uid, LayoutFormat layoutFormat, ILogger logger, IHostServices hostServices, IRendererBehavior rendererBehavior);

        /// <summary>
        /// Bootstraps an edit display node; isReadonly renders it without editing.
        /// </summary>
        IUidRenderer Bootstrap(IUidEditDisplay uid, LayoutFormat layoutFormat, ILogger logger, IHostServices hostServices, IRendererBehavior rendererBehavior, bool isReadonly);

        /// <summary>
        /// Gets whether the top-level renderer can render the node: it reads the content of a layout or of an edit display.
        /// </summary>
        System.Threading.Tasks.Task<bool> IsNodeRenderable(IUidBase uidNode);

        /// <summary>
        /// Flag to disable the rendering elements
        /// </summary>
        bool IsReadOnly { get; }
    }
}
