/*
 * Pairs an EDD variable type with a size and turns the pair into eight bytes. BeginTransfer wraps
 * each result in an ExtensionObject for the request and response type arguments of the server's
 * Transfer method.
 */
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
            byte[] typeBytes;
            byte[] sizeBytes;
            // The cast to uint makes BitConverter return exactly four bytes for the type, so the
            // first four slots of the result line up with Size's four bytes.
            typeBytes = BitConverter.GetBytes((uint)this.EddDataType);
            sizeBytes = BitConverter.GetBytes(this.Size);
            return new byte[8]
            {
                typeBytes[0],
                typeBytes[1],
                typeBytes[2],
                typeBytes[3],
                sizeBytes[0],
                sizeBytes[1],
                sizeBytes[2],
                sizeBytes[3]
            };
        }
    }
}
