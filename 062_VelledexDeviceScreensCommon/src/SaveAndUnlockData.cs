/*
 * Describes a SaveAndUnlock request as ISaveCancelData, carrying the edit handler with no
 * sub-window content.
 */
using System;
using Velledex.DeviceScreens.Common.Interfaces;

namespace Velledex.DeviceScreens.Common
{
    public class SaveAndUnlockData : SaveCancelBaseData, ISaveCancelData
    {
        public SaveAndUnlockData(IEditableNodeModelHandler editableNodeModelHandler)
        {
            // Validation comes first, so no instance exists with a null handler.
            if (editableNodeModelHandler == null) throw new ArgumentNullException("editableNodeModelHandler");
            SubWindowContent = null;
            Operation = SaveCancelOperation.SaveAndUnlock;
            EditableNodeModelHandler = editableNodeModelHandler;
        }
    }
}
