/*
 * Describes an AbortUnlockAndClose request as ISaveCancelData; the operation cannot be changed
 * from outside the class hierarchy and SubWindowContent stays null.
 */
using System;
using Velledex.DeviceScreens.Common.Interfaces;

namespace Velledex.DeviceScreens.Common
{
    public class AbortUnlockAndCloseData : SaveCancelBaseData, ISaveCancelData
    {
        public AbortUnlockAndCloseData(IEditableNodeModelHandler editableNodeModelHandler)
        {
            // Rejects a null handler before any property is set.
            if (editableNodeModelHandler == null) throw new ArgumentNullException("editableNodeModelHandler");
            SubWindowContent = null;
            Operation = SaveCancelOperation.AbortUnlockAndClose;
            EditableNodeModelHandler = editableNodeModelHandler;
        }
    }
}
