/// <summary>
/// An attribute value as an attribute provider hands it to its node, together with the read info of the
/// device items it was built from. The node raises that read info and gives its caller the value alone.
/// </summary>
public class AttributeValueBox
{
    /// <summary>
    /// Initializes a new instance of the <see cref="AttributeValueBox"/> class.
    /// </summary>
    /// <param name="value">The attribute's value.</param>
    /// <param name="readInfo">The items the value was read from.</param>
    public AttributeValueBox(object value, AttributeReadInfo readInfo)
    {
        Value = value;
        ReadInfo = readInfo;
    }

    /// <summary>
    /// The attribute's value.
    /// </summary>
    public object Value { get; private set; }

    /// <summary>
    /// The items the value was read from.
    /// </summary>
    public AttributeReadInfo ReadInfo { get; private set; }
}
