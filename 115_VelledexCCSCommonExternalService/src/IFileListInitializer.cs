using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces
{
    /// <summary>
    /// Interface representing capability to access device-level information about how a file list parameter's contents is tracked.
    /// For a request/response parameter, the device "contains" the (mirror image) list that the Client request/response parameter represents. 
    /// Any GUI parameter's list is presumed empty unless it is has been explicitly initialized.
    /// </summary>
    public interface IFileListInitializer
    {
        /// <summary>
        /// Reads the number of elements (rows) in a Parameter List from the device.
        /// </summary>
        /// <param name="listRid">RID of the Parameter List.</param>
        /// <returns>The number of list elements. May be 0.</returns>
        uint GetListElementCount(IdedNonValueItemReferenceIdentifier listRid);

        /// <summary>
        /// Reads the element values from the device for the specified Parameter List.
        /// </summary>
        /// <param name="listRid">RID of the Parameter List.</param>
        /// <param name="fileElementValueList">List of Parameter name/value pairs read from the device. Where the param name is the Client GUI name.</param>
        /// <returns>Whether the elements were read successfully from the device.</returns>
        bool ReadListElementValues(IdedNonValueItemReferenceIdentifier listRid, out IEnumerable<FileElement> fileElementValueList);

        /// <summary>
        /// Deletes element values from the device for the specified Parameter List.
        /// </summary>
        /// <param name="listRid">RID of the Parameter List.</param>
        void DeleteListElementValues(IdedNonValueItemReferenceIdentifier listRid);
    }
}
