/*
 * FFTransferParamRequest builds on FfWriteParamRequest and adds an operation string, a block tag
 * and a service ID. It passes the index, sub-index and request bytes to the base constructor, with
 * 0 for the last two base arguments.
 */
using Velledex.CCS.Communication.Interfaces;
using System.Runtime.Serialization;

namespace FFHsiInterface.Hsi.Common
{
    public class FFTransferParamRequest : FfWriteParamRequest
    {
        public FFTransferParamRequest(string operation, string blockTag, uint index, uint subIndex, byte[] requestdata, uint serviceId)
            : base(index, subIndex, requestdata, 0, 0)
        {
            OPERATION = operation;
            BlockTag = blockTag;
            ServiceId = serviceId;
        }
        
        [DataMember(IsRequired = true)]
        public string OPERATION { get; set; }
        
        [DataMember(IsRequired = true)]
        public string BlockTag { get; set; }
        
        [DataMember(IsRequired = true)]
        public uint ServiceId { get; set; }
    }
}
