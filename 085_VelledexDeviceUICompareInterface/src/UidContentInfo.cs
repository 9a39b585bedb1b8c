namespace Velledex.DeviceUI.Compare.Interfaces
{
    using Velledex.CCS.Client.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using Velledex.Utilities.Common;

    /// <summary>
    /// Represents UID content information used for rendering a UID in the Compare feature.
    /// </summary>
    public class UidContentInfo
    {
        /// <summary>
        /// UidContent of the UID. For FF, this should be Transducer Block UID. For HART, this should be Device UID etc.
        /// </summary>
        private readonly IUidContent uidContent;

        /// <summary>
        /// Indicates if the UID should be rendered in read-only mode.
        /// </summary>
        private readonly bool isReadOnly;

        /// <summary>
        /// Layout view that should be shown by default when UID is popped in.
        /// </summary>
        private readonly ViewDataSource viewType;

        /// <summary>
        /// Enables/Disables the Write as 1 icon.
        /// </summary>
        private readonly bool isWriteAsOnePopoutAllowed;

        /// <summary>
        /// Callback for when the user selects to navigate to a SubwWindow.
        /// </summary>
        private readonly ISubWindowLaunchNotificationCallback subWindowLaunchNotificationCallback;

        /// <summary>
        /// Callback for parameter value change notifications.
        /// </summary>
        private readonly IParameterValueChangeNotificationCallback parameterValueChangeNotificationCallback;

        /// <summary>
        /// Callback for errors that occur when the item is rendered.
        /// </summary>
        private readonly IItemErrorCallback itemErrorCallback;

        /// <summary>
        /// Callback for when the user selects to navigate to a Upload screen.
        /// </summary>
        private readonly IUipLaunchNotificationCallback uipLaunchNotificationCallback;

        /// <summary>
        /// Layout rule of the UID.
        /// </summary>
        private readonly ILayoutRule layoutRule;

        /// <summary>
        /// An instance of Renderer Behaviour to control what gets rendered.
        /// </summary>
        private IRendererBehavior rendererBehavior;

        /// <summary>
        /// Initializes a new instance of the <see cref="UidContentInfo"/> class.
        /// </summary>
        /// <param name="uidContent">The UID content.</param>
        /// <param name="isReadOnly">if set to <c>true</c> [is read only].</param>
        /// <param name="isWriteAsOnePopoutAllowed">if set to <c>true</c> [is write AS1 popout allowed].</param>
        /// <param name="viewType">Type of the view.</param>
        /// <param name="layoutRule">The layout rule.</param>
        /// <param name="subWindowLaunchNotificationCallback">The sub window launch notification callback.</param>
        /// <param name="parameterValueChangeNotificationCallback">The parameter value change notification callback.</param>
        /// <param name="itemErrorCallback">The item error callback.</param>
        /// <param name="uipLaunchNotificationCallback">The uip launch notification callback.</param>
        /// <param name="rendererBehavior">The uid renderer behavior.</param>
        public UidContentInfo(
            IUidContent uidContent,
            bool isReadOnly,
            bool isWriteAsOnePopoutAllowed,
            ViewDataSource viewType,
            ILayoutRule layoutRule,
            ISubWindowLaunchNotificationCallback subWindowLaunchNotificationCallback,
            IParameterValueChangeNotificationCallback parameterValueChangeNotificationCallback,
            IItemErrorCallback itemErrorCallback,
            IUipLaunchNotificationCallback uipLaunchNotificationCallback,
            IRendererBehavior rendererBehavior)
        {
            // No argument is checked. Any reference, including the content and every callback, may
            // be null, and readers of these properties must allow for that.
            this.uidContent = uidContent;
            // The read-only and write-as-one flags are stored as given. Nothing here stops both
            // from being true at once.
            this.isReadOnly = isReadOnly;
            this.isWriteAsOnePopoutAllowed = isWriteAsOnePopoutAllowed;
            // The view type is copied as a value. A caller that later changes its own variable
            // does not affect this instance.
            this.viewType = viewType;
            this.layoutRule = layoutRule;
            // The four callbacks are kept only to be handed on. This class never invokes them, so
            // their threading and reentrancy are up to whoever calls them.
            this.subWindowLaunchNotificationCallback = subWindowLaunchNotificationCallback;
            this.parameterValueChangeNotificationCallback = parameterValueChangeNotificationCallback;
            this.itemErrorCallback = itemErrorCallback;
            this.uipLaunchNotificationCallback = uipLaunchNotificationCallback;
            // Renderer behavior is the only field that is not readonly. It can be replaced after
            // construction through the RendererBehavior setter.
            this.rendererBehavior = rendererBehavior;
        }

        /// <summary>
        /// Gets the UID content.
        /// </summary>
        /// <value>The UID content.</value>
        public IUidContent UidContent => this.uidContent;

        /// <summary>
        /// Gets a value indicating whether this instance is read only.
        /// </summary>
        /// <value>
        ///  <c>true</c> if this instance is read only; otherwise, <c>false</c>.
        /// </value>
        public bool IsReadOnly => this.isReadOnly;

        /// <summary>
        /// Gets Layout view that should be shown by default when UID is popped in.
        /// </summary>
        /// <value>
        /// Type of the view.
        /// </value>
        public ViewDataSource ViewType => this.viewType;

        /// <summary>
        /// Gets a value indicating whether this instance is write as one popout allowed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is write as one popout allowed; otherwise, <c>false</c>.
        /// </value>
        public bool IsWriteAsOnePopoutAllowed => this.isWriteAsOnePopoutAllowed;

        /// <summary>
        /// Gets the sub window launch notification callback.
        /// </summary>
        /// <value>The sub window launch notification callback.</value>
        public ISubWindowLaunchNotificationCallback SubWindowLaunchNotificationCallback => this.subWindowLaunchNotificationCallback;

        /// <summary>
        /// Gets the parameter value change notification callback.
        /// </summary>
        /// <value>The parameter value change notification callback.</value>
        public IParameterValueChangeNotificationCallback ParameterValueChangeNotificationCallback => this.parameterValueChangeNotificationCallback;

        /// <summary>
        /// Gets the item error callback.
        /// </summary>
        /// <value>The item error callback.</value>
        public IItemErrorCallback ItemErrorCallback => this.itemErrorCallback;

        /// <summary>
        /// Gets the uip launch notification callback.
        /// </summary>
        /// <value>The uip launch notification callback.</value>
        public IUipLaunchNotificationCallback UipLaunchNotificationCallback => this.uipLaunchNotificationCallback;

        /// <summary>
        /// Gets the layout rule of the UID.
        /// </summary>
        /// <value>The layout rule.</value>
        public ILayoutRule LayoutRule => this.layoutRule;

        /// <summary>
        /// Gets or sets the uid renderer behavior.
        /// </summary>
        /// <value>The renderer behavior.</value>
        public IRendererBehavior RendererBehavior
        {
            // May return null if null was passed to the constructor or assigned later.
            get => this.rendererBehavior;

            // The public setter replaces the behavior on this shared instance. Every holder of
            // this UidContentInfo, such as a ModelInfo or a specifier, sees the change, while
            // every other member stays fixed.
            set => this.rendererBehavior = value;
        }
    }
}
