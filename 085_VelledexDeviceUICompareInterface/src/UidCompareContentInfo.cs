namespace Velledex.DeviceUI.Compare.Interfaces
{
    using System;
    using Velledex.CCS.Client.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using Velledex.Utilities.Common;

    /// <summary>
    /// Represents UID content information used for rendering a UID in the Compare feature.
    /// </summary>
    public class UidCompareContentInfo : CompareContentInfo
    {
        /// <summary>
        /// UidContent of the UID. For FF, this should be Transducer Block UID. For HART, this should be Device UID etc.
        /// </summary>
        private IUidContent uidContent;

        /// <summary>
        /// Initializes a new instance of the <see cref="UidCompareContentInfo"/> class.
        /// </summary>
        /// <param name="uidContent">The UID content.</param>
        /// <param name="isReadOnly">if set to <c>true</c> [is read only].</param>
        /// <param name="view">Type of the view.</param>
        /// <param name="rendererBehavior">The uid renderer behavior.</param>
        public UidCompareContentInfo(
            IUidContent uidContent,
            bool isReadOnly,
            ViewDataSource view,
            IRendererBehavior rendererBehavior)
            : base(isReadOnly, view, rendererBehavior)
        {
            // The base constructor has already stored the read-only flag, view and behavior. A
            // null content still fails construction, and the behavior itself may be null.
            if (uidContent == null)
            {
                throw new ArgumentNullException(nameof(uidContent));
            }

            // The setter is private and only this constructor calls it, so UidContent is never
            // null afterwards.
            this.UidContent = uidContent;
        }

        /// <summary>
        /// Gets the UID content.
        /// </summary>
        /// <value>The UID content.</value>
        public IUidContent UidContent
        {
            get => this.uidContent;

            private set => this.uidContent = value;
        }
    }
}
