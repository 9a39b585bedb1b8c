/// <summary>
/// Reads and writes a value from and to a byte buffer.
/// </summary>
public interface IValueAccessor
{
    /// <summary>
    /// Writes the value into the buffer; GetValue reads a value from a buffer.
    /// </summary>
    void SetValue(object value, ByteBuffer buffer);

    object GetValue(ByteBuffer buffer);
}
