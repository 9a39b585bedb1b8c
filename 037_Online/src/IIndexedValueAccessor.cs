/// <summary>
/// Reads and writes an indexed value from and to a byte buffer.
/// </summary>
public interface IIndexedValueAccessor
{
    void SetIndexedValue(object value, uint index, ByteBuffer buffer);

    /// <summary>
    /// Reading takes an explicit size, writing does not; the index is unsigned.
    /// </summary>
    object GetIndexedValue(uint index, ByteBuffer buffer, ushort size);
}
