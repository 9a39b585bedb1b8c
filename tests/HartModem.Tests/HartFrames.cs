using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace HartModem.Tests
{
    /// <summary>
    /// HART request frames for the tests, and the packed ASCII of the replies.
    /// </summary>
    internal static class HartFrames
    {
        public const byte PrimaryMaster = 0x80;

        /// <summary>
        /// A short-frame request: 5 preambles, delimiter 0x02, the address byte (master bit |
        /// polling address), command, byte count, data and check byte.
        /// </summary>
        public static byte[] ShortRequest(byte address, byte command, params byte[] data)
        {
            var frame = new List<byte> { 0x02, address, command, (byte)data.Length };
            frame.AddRange(data);
            frame.Add(frame.Aggregate((byte)0, (check, b) => (byte)(check ^ b)));
            return Enumerable.Repeat((byte)0xFF, 5).Concat(frame).ToArray();
        }

        /// <summary>
        /// The data bytes of a short-frame reply (after delimiter, address, command, byte count and
        /// the two status bytes).
        /// </summary>
        public static byte[] ReplyData(byte[] reply)
        {
            return reply.Skip(6).Take(reply[3] - 2).ToArray();
        }

        public static string UnpackAscii(byte[] packed)
        {
            var text = new StringBuilder();
            for (int bit = 0; bit + 6 <= packed.Length * 8; bit += 6)
            {
                int word = (packed[bit / 8] << 8) | (bit / 8 + 1 < packed.Length ? packed[bit / 8 + 1] : 0);
                int code = (word >> (10 - bit % 8)) & 0x3F;
                text.Append((char)(code < 0x20 ? code | 0x40 : code));
            }

            return text.ToString();
        }
    }
}
