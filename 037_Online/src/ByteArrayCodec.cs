/*
 * Offers the base class's fixed-width byte array handling through codec interfaces.
 */
using Velledex.CCS.Common.Status;
using Velledex.CCS.Fdi.Core;

public class ByteArrayCodec : ByteArrayCodecBase, IByteArrayCodec, IIndexedValueAccessor
{
}
