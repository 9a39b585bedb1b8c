/*
 * Describes a SaveTransferConfig request as ISaveCancelData, holding the edit handler and no
 * sub-window content.
 */
using System;
using Velledex.DeviceScreens.Common.Interfaces;

namespace Velledex.DeviceScreens.Common
{
    public class SaveTransferConfigData : SaveCancelBaseData, ISaveCancelData
    {
        public SaveTransferConfigData(IEditableNodeModelHandler editableNodeModelHandler)
        {
            // The handler is mandatory; ServiceReason stays null unless the caller assigns it.
            if (editableNodeModelHandler == null) throw new ArgumentNullException("editableNodeModelHandler");
            SubWindowContent = null;
            Operation = SaveCancelOperation.SaveTransferConfig;
            EditableNodeModelHandler = editableNodeModelHandler;
        }
    }
}
