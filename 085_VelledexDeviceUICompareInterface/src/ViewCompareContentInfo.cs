namespace Velledex.DeviceUI.Compare.Interfaces
{
    using System;
    using Velledex.CCS.Client.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using Velledex.Utilities.Common;

    /// <summary>
    /// Content used to pass parameters to the renderer
    /// </summary>
    public class ViewCompareContentInfo : CompareContentInfo
    {
        /// <summary>
        /// The uid view
        /// </summary>
        private IView uidView;

        /// <summary>
        /// The device protocol
        /// </summary>
        private Protocol deviceProtocol;

        /// <summary>
        /// The device label
        /// </summary>
        private string deviceLabel;

        /// <summary>
        /// Is this a resource device
        /// </summary>
        private bool isResourceDevice;

        /// <summary>
        /// Gets the view
        /// </summary>
        public IView View
        {
            // Set only by the constructor, so an instance never holds a null view and always
            // describes the one view it was built with.
            get { return this.uidView; }
            private set { this.uidView = value; }
        }

        /// <summary>
        /// Gets the Device Protocol
        /// </summary>
        public Protocol DeviceProtocol
        {
            get { return this.deviceProtocol; }
            // Protocol is a value passed in unchecked; any value the caller supplies is kept as
            // is.
            private set { this.deviceProtocol = value; }
        }

        /// <summary>
        /// Gets the Device Label
        /// </summary>
        public string DeviceLabel
        {
            get { return this.deviceLabel; }
            private set { this.deviceLabel = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this device is a resource device.
        /// </summary>
        public bool IsResourceDevice
        {
            get { return this.isResourceDevice; }
            private set { this.isResourceDevice = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewCompareContentInfo" /> class.
        /// </summary>
        /// <param name="label">The device label</param>
        /// <param name="isResourceDevice">is resource device</param>
        /// <param name="deviceProtocol">the device protocol.</param>
        /// <param name="uidView">The uid view</param>
        /// <param name="isReadOnly">the is read only</param>
        /// <param name="viewMode">View mode configured for the stitching</param>
        /// <param name="rendererBehavior">The renderer behavior.</param>
        public ViewCompareContentInfo(
            string label, 
            bool isResourceDevice, 
            Protocol deviceProtocol, 
            IView uidView,
            bool isReadOnly, 
            ViewDataSource viewMode,
            IRendererBehavior rendererBehavior)
            : base(isReadOnly, viewMode, rendererBehavior)
        {
            // Only the view is checked for null; label and protocol are stored as given, so
            // DeviceLabel may be null and callers must allow for that.
            if (uidView == null)
            {
                throw new ArgumentNullException("uidView");
            }

            // The base constructor has already stored the read only flag, view mode and renderer
            // behavior before these device details are assigned.
            this.View = uidView;
            this.DeviceLabel = label;
            // This flag and the protocol travel with the content so the compared side can be
            // rendered and labelled for its own device.
            this.IsResourceDevice = isResourceDevice;
            this.DeviceProtocol = deviceProtocol;
        }
    }
}
