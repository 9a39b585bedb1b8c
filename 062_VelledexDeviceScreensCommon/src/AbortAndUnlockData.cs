/*
 * Describes an AbortAndUnlock request as ISaveCancelData, carrying the edit handler and no
 * sub-window content.
 */
using System;
using Velledex.DeviceScreens.Common.Interfaces;

namespace Velledex.DeviceScreens.Common
{
    public class AbortAndUnlockData : SaveCancelBaseData, ISaveCancelData
    {
        public AbortAndUnlockData(IEditableNodeModelHandler editableNodeModelHandler)
        {
            // A null handler throws, so every instance carries one.
            if (editableNodeModelHandler == null) throw new ArgumentNullException("editableNodeModelHandler");
            SubWindowContent = null;
            Operation = SaveCancelOperation.AbortAndUnlock;
            EditableNodeModelHandler = editableNodeModelHandler;
        }
    }
}
