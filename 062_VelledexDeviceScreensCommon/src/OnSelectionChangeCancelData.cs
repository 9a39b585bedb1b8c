/*
 * Describes an OnSelectionCancelChange request as ISaveCancelData, with the edit handler and no
 * sub-window content.
 */
using System;
using Velledex.DeviceScreens.Common.Interfaces;

namespace Velledex.DeviceScreens.Common
{
    public class OnSelectionChangeCancelData : SaveCancelBaseData, ISaveCancelData
    {
        public OnSelectionChangeCancelData(IEditableNodeModelHandler editableNodeModelHandler)
        {
            // The handler must be non-null; IsTagChanged starts false and is left for the caller
            // to set.
            if (editableNodeModelHandler == null) throw new ArgumentNullException("editableNodeModelHandler");
            SubWindowContent = null;
            Operation = SaveCancelOperation.OnSelectionCancelChange;
            EditableNodeModelHandler = editableNodeModelHandler;
        }
    }
}
