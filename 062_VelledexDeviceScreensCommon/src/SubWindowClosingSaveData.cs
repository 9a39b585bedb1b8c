/*
 * Describes a SubWindowClosingSaveChanges request as ISaveCancelData that holds both the
 * sub-window content and the edit handler.
 */
using System;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;

namespace Velledex.DeviceScreens.Common
{
    public class SubWindowClosingSaveData : SaveCancelBaseData, ISaveCancelData
    {
        //Constructor
        public SubWindowClosingSaveData(IContent subWindowContent, IEditableNodeModelHandler editableNodeModelHandler)
        {
            // Neither argument may be null; when both are, the exception names subWindowContent
            // because it is checked first.
            if (subWindowContent == null) throw new ArgumentNullException("subWindowContent");
            if (editableNodeModelHandler == null) throw new ArgumentNullException("editableNodeModelHandler");
            SubWindowContent = subWindowContent;
            Operation = SaveCancelOperation.SubWindowClosingSaveChanges;
            EditableNodeModelHandler = editableNodeModelHandler;
        }
    }
}
