/*
 * Pads encoded strings with zero bytes and keeps trailing spaces when decoding.
 */
using Velledex.CCS.Common.Status;
using Velledex.CCS.Fdi.Core;

public class ZeroPaddedStringCodec : StringCodecBase, IStringCodec, IIndexedValueAccessor
{
    public ZeroPaddedStringCodec()
        : base('\0', true, false)
    {
    }
}
