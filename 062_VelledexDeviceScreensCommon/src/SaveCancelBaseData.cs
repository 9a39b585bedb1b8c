using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens.Common
{
    /// <summary>
    /// Common shape of every save, cancel, abort and unlock request; subclasses fix Operation and
    /// the handler once in their constructors.
    /// </summary>
    public abstract class SaveCancelBaseData : ISaveCancelData
    {
        //Constructor
        protected SaveCancelBaseData() { }


        /// <summary>
        /// ISaveCancel implementation
        /// </summary>
        public IContent SubWindowContent { get; protected set; }

        public SaveCancelOperation Operation { get; protected set; }

        public IEditableNodeModelHandler EditableNodeModelHandler { get; protected set; }

        /// <summary>
        /// Only settable member, so callers can attach a reason after construction.
        /// </summary>
        public string ServiceReason { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the selection change the request belongs to
        /// moves to a device with another tag; false unless the caller sets it.
        /// </summary>
        public bool IsTagChanged { get; set; }
    }
}
