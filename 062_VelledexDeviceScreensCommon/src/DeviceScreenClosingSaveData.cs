/*
 * Describes a DeviceScreenClosingSaveChanges request as ISaveCancelData with the edit handler and
 * a null SubWindowContent.
 */
using System;
using Velledex.DeviceScreens.Common.Interfaces;

namespace Velledex.DeviceScreens.Common
{
    public class DeviceScreenClosingSaveData : SaveCancelBaseData, ISaveCancelData
    {
        public DeviceScreenClosingSaveData(IEditableNodeModelHandler editableNodeModelHandler)
        {
            // Throws ArgumentNullException on a null handler, so the request never holds a null
            // handler.
            if (editableNodeModelHandler == null) throw new ArgumentNullException("editableNodeModelHandler");
            SubWindowContent = null;
            Operation = SaveCancelOperation.DeviceScreenClosingSaveChanges;
            EditableNodeModelHandler = editableNodeModelHandler;
        }
    }
}
