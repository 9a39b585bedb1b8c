/*
 * Holds a byte array along with a position (Offset) and a count (Length) that callers set
 * directly; the parameterless constructor allocates 255 bytes.
 */
using System;

public class ByteBuffer
{
    public byte[] Buffer { get; private set; }

    public int Offset { get; set; }

    public int Length { get; set; }

    public ByteBuffer(byte[] buffer)
    {
        this.Buffer = buffer;
        this.Offset = 0;
        this.Length = 0;
    }

    public ByteBuffer()
    {
        this.Buffer = new byte[255];
        this.Offset = 0;
        this.Length = 0;
    }

    /// <summary>
    /// Moves Offset forward by exactly one and clears Length, only when Length is nonzero; for
    /// example, Offset 3 and Length 5 become Offset 4 and Length 0.
    /// </summary>
    public void Advance()
    {
        if (this.Length == 0)
            return;
        this.Offset = this.Offset + 1;
        this.Length = 0;
    }
}
