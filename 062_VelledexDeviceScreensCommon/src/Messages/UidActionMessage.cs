namespace Velledex.DeviceScreens.Common.Messages
{
    #region Using Directives

    using Velledex.CCS.Common.Async;
    using Velledex.CCS.Common.Status;
    using Velledex.DeviceScreens.Common.Interfaces;
    using Velledex.DeviceScreens.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using System.Diagnostics.CodeAnalysis;

    #endregion

    /// <summary>
    /// Allows a UIP action to be handled by the SubWindow ViewModel.
    /// The source of UIP actions is typically the UidRenderer.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented", Justification = "Naming is enough")]
    public class UidActionMessage : IUidActionMessage
    {
        #region Variables

        /// <summary>
        /// Value of <see cref="ClientInvokeActionSpecifier" />
        /// </summary>
        private ClientInvokeActionSpecifier _ClientInvokeActionSpecifier;

        /// <summary>
        /// Value of <see cref="RendererBootstrapper" />
        /// </summary>
        private IRendererBootstrapper _RendererBootstrapper;

        /// <summary>
        /// Value of <see cref="SubWindowContent" />
        /// </summary>
        private IContent _SubWindowContent;

        /// <summary>
        /// Value of <see cref="AsyncResult" />
        /// </summary>
        private AsyncResult<Status> _AsyncResult;

        /// <summary>
        /// Value of <see cref="RendererBehavior" />
        /// </summary>
        private IRendererBehavior _RendererBehavior;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the client invoke action specifier.
        /// </summary>
        /// <value>The client invoke action specifier.</value>
        public ClientInvokeActionSpecifier ClientInvokeActionSpecifier
        {
            // Together with the renderer bootstrapper, this describes the action to carry out;
            // nothing is checked when it is set.
            get { return _ClientInvokeActionSpecifier; }
            set { _ClientInvokeActionSpecifier = value; }
        }

        /// <summary>
        /// Gets or sets the renderer bootstrapper.
        /// </summary>
        /// <value>The renderer bootstrapper.</value>
        public IRendererBootstrapper RendererBootstrapper
        {
            get { return _RendererBootstrapper; }
            set { _RendererBootstrapper = value; }
        }

        /// <summary>
        /// Gets or sets the sub window content.
        /// </summary>
        /// <value>The sub window content.</value>
        public IContent SubWindowContent
        {
            // Typed as IContent even though the name says sub window, so any content view model
            // can be passed.
            get { return _SubWindowContent; }
            set { _SubWindowContent = value; }
        }

        /// <summary>
        /// Gets or sets the async result.
        /// </summary>
        /// <value>The async result.</value>
        public AsyncResult<Status> AsyncResult
        {
            // Typed as AsyncResult<Status>, not IAsyncResult as in the window messages, so the
            // receiver gets a Status-typed result.
            get { return _AsyncResult; }
            set { _AsyncResult = value; }
        }

        /// <summary>
        /// Gets or sets the renderer behavior.
        /// </summary>
        /// <value>The renderer behavior.</value>
        public IRendererBehavior RendererBehavior
        {
            // A settable property with no constructor, so each field must be assigned after
            // creation and can be left null.
            get { return _RendererBehavior; }
            set { _RendererBehavior = value; }
        }

        #endregion
    }
}
