/*
 * Describes a DeviceScreenClosingCancelChanges request as ISaveCancelData, holding the edit
 * handler but no sub-window content.
 */
using System;
using Velledex.DeviceScreens.Common.Interfaces;

namespace Velledex.DeviceScreens.Common
{
    public class DeviceScreenClosingCancelData : SaveCancelBaseData, ISaveCancelData
    {
        public DeviceScreenClosingCancelData(IEditableNodeModelHandler editableNodeModelHandler)
        {
            // The handler is required; ServiceReason and IsTagChanged remain null and false unless
            // a caller sets them.
            if (editableNodeModelHandler == null) throw new ArgumentNullException("editableNodeModelHandler");
            SubWindowContent = null;
            Operation = SaveCancelOperation.DeviceScreenClosingCancelChanges;
            EditableNodeModelHandler = editableNodeModelHandler;
        }
    }
}
