/// <summary>
/// Bit field based codec for string values.
/// </summary>
public class AlternateCodec : BitFieldCodecBase, IStringCodec2, IIndexedValueAccessor
{
}
