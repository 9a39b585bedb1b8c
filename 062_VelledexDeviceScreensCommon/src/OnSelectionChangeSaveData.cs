/*
 * Describes an OnSelectionSaveChange request as ISaveCancelData that holds the edit handler and
 * leaves SubWindowContent null.
 */
using System;
using Velledex.DeviceScreens.Common.Interfaces;

namespace Velledex.DeviceScreens.Common
{
    public class OnSelectionChangeSaveData : SaveCancelBaseData, ISaveCancelData
    {
        public OnSelectionChangeSaveData(IEditableNodeModelHandler editableNodeModelHandler)
        {
            // A null handler throws; IsTagChanged and ServiceReason are the only members a caller
            // outside the class hierarchy can still set.
            if (editableNodeModelHandler == null) throw new ArgumentNullException("editableNodeModelHandler");
            SubWindowContent = null;
            Operation = SaveCancelOperation.OnSelectionSaveChange;
            EditableNodeModelHandler = editableNodeModelHandler;
        }
    }
}
