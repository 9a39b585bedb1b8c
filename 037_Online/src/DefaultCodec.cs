/// <summary>
/// Bit field based codec for date and time values.
/// </summary>
public class DefaultCodec : BitFieldCodecBase, IDateTimeCodec, IIndexedValueAccessor
{
}
