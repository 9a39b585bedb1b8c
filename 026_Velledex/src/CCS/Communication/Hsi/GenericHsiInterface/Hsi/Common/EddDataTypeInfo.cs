namespace Velledex.CCS.Communication.Hsi.GenericHsiInterface.Hsi.Common
{
    using System;
    using System.Linq.Expressions;
    using System.Text;
    using Opc.Ua;
    using Opc.Ua.Client;

    public struct EddDataTypeInfo
    {
        public EddDataTypeInfo(EddVariableType eddDataType, uint size)
        {
            EddDataType = eddDataType;
            Size = size;
        }

        public EddVariableType EddDataType;

        public uint Size;

        /// <summary>
        /// Gives 8 bytes: type in bytes 0-3, size in bytes 4-7, each in machine byte order
        /// (little-endian on x86), e.g. type 3, size 4 gives 03 00 00 00 04 00 00 00.
        /// </summary>
        public byte[] GetBytes()
        {
            byte[] array;
            byte[] array2;
            array = BitConverter.GetBytes((uint)this.EddDataType);
            array2 = BitConverter.GetBytes(this.Size);
            return new byte[8]
            {
                array[0],
                array[1],
                array[2],
                array[3],
                array2[0],
                array2[1],
                array2[2],
                array2[3]
            };
        }
    }
}
