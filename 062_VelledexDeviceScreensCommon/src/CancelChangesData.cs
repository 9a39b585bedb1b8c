/*
 * Describes a CancelChanges request as ISaveCancelData with the given edit handler and no
 * sub-window content.
 */
using System;
using Velledex.DeviceScreens.Common.Interfaces;

namespace Velledex.DeviceScreens.Common
{
    public class CancelChangesData : SaveCancelBaseData, ISaveCancelData
    {
        public CancelChangesData(IEditableNodeModelHandler editableNodeModelHandler)
        {
            // Null is rejected, so consumers can use EditableNodeModelHandler without checking it.
            if (editableNodeModelHandler == null) throw new ArgumentNullException("editableNodeModelHandler");
            SubWindowContent = null;
            Operation = SaveCancelOperation.CancelChanges;
            EditableNodeModelHandler = editableNodeModelHandler;
        }
    }
}
