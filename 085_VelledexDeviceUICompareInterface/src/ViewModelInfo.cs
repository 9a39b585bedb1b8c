namespace Velledex.DeviceUI.Compare.Interfaces
{
    using Velledex.CCS.Client.Interfaces;

    /// <summary>
    /// Class ViewModelInfo.
    /// </summary>
    public class ViewModelInfo : ModelInfo
    {
        /// <summary>
        /// View
        /// </summary>
        private readonly IView nodeView;

        /// <summary>
        /// Value provider for the model represented by this view
        /// </summary>
        private readonly IParameterModelProvider parameterModelProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewModelInfo" /> class.
        /// </summary>
        /// <param name="nodeView">The node view.</param>
        /// <param name="parameterModelProvider">The parameter model provider.</param>
        /// <param name="uidContentInfo">The do UID content information.</param>
        public ViewModelInfo(IView nodeView, IParameterModelProvider parameterModelProvider, UidContentInfo uidContentInfo)
            : base(uidContentInfo)
        {
            // Neither the view nor the provider is checked, so either may be null. The
            // UidContentInfo goes to ModelInfo unchecked as well.
            this.nodeView = nodeView;
            this.parameterModelProvider = parameterModelProvider;
        }

        /// <summary>
        /// Gets the node view.
        /// </summary>
        /// <value>The node view.</value>
        public IView NodeView => this.nodeView;

        /// <summary>
        /// Gets the parameter model provider.
        /// </summary>
        /// <value>The parameter model provider.</value>
        public IParameterModelProvider ParameterModelProvider => this.parameterModelProvider;
    }
}
