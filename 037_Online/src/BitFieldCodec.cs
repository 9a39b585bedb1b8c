/*
 * Offers the base class's bit packing through the codec interfaces.
 */
using Velledex.CCS.Common.Status;
using Velledex.CCS.Fdi.Core;

public class BitFieldCodec : BitFieldCodecBase, IBitFieldCodec, IIndexedValueAccessor
{
}
