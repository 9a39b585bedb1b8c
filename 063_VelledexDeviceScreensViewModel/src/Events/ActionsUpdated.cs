using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.Events
{
    using Velledex.CCS.Client.Interfaces;

    /// <summary>
    /// Action updated event arguments
    /// </summary>
    public class ActionsUpdated
    {
        /// <summary>
        /// Gets the view corrsponds to the node on which the event is getting raised. 
        /// </summary>
        public IView View { get; private set; }

        /// <summary>
        /// Gets the renderer bootstrapper.
        /// </summary>
        public IRendererBootstrapper RendererBootstrapper { get; private set; }

        /// <summary>
        /// Gets or sets the renderer behavior.
        /// </summary>
        public IRendererBehavior RendererBehavior { get; set; }

        /// <summary>
        /// Gets if the modify critical params action is enabled or not
        /// </summary>
        public bool? IsModifyCriticalParamsActionEnabled { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionsUpdated"/> class.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="bootstrapper">The bootstrapper.</param>
        /// <param name="rendererBehavior"> The renderer behaviour.</param>
        /// <param name="isMethodsEnabled"> Whether user methods are allowed to run.</param>
        /// <param name="isModifyCriticalParamsActionEnabled"> This flag is to set status of modify critical parameter action for the current user</param>
        public ActionsUpdated(IView view, IRendererBootstrapper bootstrapper, IRendererBehavior rendererBehavior, bool isMethodsEnabled, bool? isModifyCriticalParamsActionEnabled = null)
        {
            // The view is stored as given, so a null view is passed on to subscribers unchanged.
            this.View = view;
            this.RendererBootstrapper = bootstrapper;
            this.RendererBehavior = rendererBehavior;
            // This writes into the passed behavior object itself, so the caller's instance is
            // changed, not a copy. The behavior must therefore be set first and must not be null,
            // or this line throws.
            this.RendererBehavior.ShouldAllowUserMethodsToRun = isMethodsEnabled;
            // Null, the default, means the caller gave no status for the modify critical
            // parameters action; only true or false carry a value.
            this.IsModifyCriticalParamsActionEnabled = isModifyCriticalParamsActionEnabled;
        }
    }
}
