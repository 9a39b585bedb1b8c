/// <summary>
/// String codec that pads text with spaces.
/// </summary>
public class PaddedStringCodec : StringCodecBase, ITextPadding, IIndexedValueAccessor
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PaddedStringCodec"/> class.
    /// </summary>
    public PaddedStringCodec() : base(' ', false, true)
    {
    }
}
