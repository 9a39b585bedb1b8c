/*
 * Describes one read or write item: a display name, raw request bytes, an EDD type with a size,
 * and a value rank. EddDataTypeInfo is a value-type pair of an EDD type code and a size.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace FFHsiInterface.Hsi.Common
{
    public class FFReadWritetData
    {
        public FFReadWritetData(string displayName, byte[] requestdata, EddDataTypeInfo rwDataType, int valueRank)
        {
            DisplayName = displayName;

            // The constructor copies the bytes so later changes to the caller's array do not leak
            // in; a null argument leaves RequestData null.
            if (requestdata != null)
            {
                RequestData = new byte[requestdata.Length];
                requestdata.CopyTo(RequestData, 0);
            }

            ReadWriteDataType = rwDataType;
            ValueRank = valueRank;
        }
        
        [DataMember(IsRequired = true)]
        public string DisplayName { get; private set; }
        
        /// <summary>
        /// Unlike the constructor, this setter stores the given array reference without copying it.
        /// </summary>
        [DataMember(IsRequired = true)]
        public byte[] RequestData { get; set; }
        
        [DataMember(IsRequired = true)]
        public EddDataTypeInfo ReadWriteDataType { get; set; }

        [DataMember(IsRequired = true)]
        public int ValueRank { get; set; }
    }
    
	[DataContract]
    public struct EddDataTypeInfo
    {
        
		[DataMember(IsRequired = true)]
        public EddVariableType EddDataType;

        [DataMember(IsRequired = true)]
        public uint Size;

        public EddDataTypeInfo(EddVariableType eddDataType, uint size)
        {
            EddDataType = eddDataType;
            Size = size;
        }

    }
}
