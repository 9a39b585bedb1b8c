namespace Velledex.DeviceUI.Compare.Interfaces
{
    using Velledex.CCS.Client.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using Velledex.Utilities.Common;

    /// <summary>
    /// Class CompareContentInfo
    /// </summary>
    public abstract class CompareContentInfo
    {
        /// <summary>
        /// The flag isReadOnly determines if the parameters are read oraly or not
        /// </summary>
        private bool isReadOnly;

        /// <summary>
        /// The viewMode inherits ViewDataSource object as type to set the viewMode
        /// </summary>
        private ViewDataSource viewMode;

        /// <summary>
        /// The rendererBehavior sets the behavior of the renderer i.e. DropDown, Device, RefreshInterval, Context
        /// </summary>
        private IRendererBehavior rendererBehavior;

        /// <summary>
        /// Initializes a new instance of the <see cref="CompareContentInfo"/> class.
        /// </summary>
        /// <param name="isReadOnly">Is content Read Only</param>
        /// <param name="viewMode">ViewMode for the left expandable list</param>
        /// <param name="rendererBehavior">RenderBehavior for the right expandable list</param>
        protected CompareContentInfo(
            bool isReadOnly,
            ViewDataSource viewMode,
            IRendererBehavior rendererBehavior)
        {
            // The three assignments do not depend on one another, so their order does not matter.
            // The view mode is copied as a value and the renderer behavior may be null.
            this.ViewMode = viewMode;
            this.IsReadOnly = isReadOnly;
            this.RendererBehavior = rendererBehavior;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is read only.
        /// </summary>
        /// <value>
        ///  <c>true</c> if this instance is read only; otherwise, <c>false</c>.
        /// </value>
        public bool IsReadOnly
        {
            get => this.isReadOnly;

            // Like the other private setters here, it is only called from the constructor, so
            // every value is fixed once the object is built.
            private set => this.isReadOnly = value;
        }

        /// <summary>
        /// Gets the view mode.
        /// </summary>
        /// <value>The view mode.</value>
        public ViewDataSource ViewMode
        {
            get => this.viewMode;

            private set => this.viewMode = value;
        }

        /// <summary>
        /// Gets the uid renderer behavior.
        /// </summary>
        /// <value>The renderer behavior.</value>
        public IRendererBehavior RendererBehavior
        {
            get => this.rendererBehavior;

            // Unlike UidContentInfo.RendererBehavior, this behavior cannot be replaced after
            // construction.
            private set => this.rendererBehavior = value;
        }
    }
}
