// Stand-in for the OPC UA .NET SDK (Opc.Ua.Core, namespace Opc.Ua.Bindings): the transport. It is not the OPC UA
// binary protocol: a message is a 4-byte length and a body written with the encoder below, sent over plain TCP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace Opc.Ua.Bindings
{
    /// <summary>The service names carried in a message.</summary>
    public static class MessageTypes
    {
        public const string CreateSession = "CreateSession";
        public const string ActivateSession = "ActivateSession";
        public const string CloseSession = "CloseSession";
        public const string Browse = "Browse";
        public const string Read = "Read";
        public const string Write = "Write";
        public const string Call = "Call";
    }

    /// <summary>Frames messages on a stream.</summary>
    public static class MessageFraming
    {
        public const int MaxMessageSize = 16 * 1024 * 1024;

        public static void WriteMessage(Stream stream, byte[] body)
        {
            byte[] length = BitConverter.GetBytes(body.Length);
            stream.Write(length, 0, 4);
            stream.Write(body, 0, body.Length);
            stream.Flush();
        }

        /// <summary>Reads one message; null when the other side closed the connection.</summary>
        public static byte[] ReadMessage(Stream stream)
        {
            byte[] header = ReadExactly(stream, 4);
            if (header == null) return null;
            int length = BitConverter.ToInt32(header, 0);
            if (length < 0 || length > MaxMessageSize)
            {
                throw new ServiceResultException(StatusCodes.BadCommunicationError, "Invalid message length " + length);
            }
            byte[] body = ReadExactly(stream, length);
            if (body == null) throw new ServiceResultException(StatusCodes.BadCommunicationError, "Connection closed in a message.");
            return body;
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            int offset = 0;
            while (offset < count)
            {
                int read = stream.Read(buffer, offset, count - offset);
                if (read <= 0) return null;
                offset += read;
            }
            return buffer;
        }
    }

    /// <summary>Writes the values of a message.</summary>
    public class MessageEncoder
    {
        private readonly MemoryStream m_stream = new MemoryStream();
        private readonly BinaryWriter m_writer;

        public MessageEncoder() { m_writer = new BinaryWriter(m_stream, Encoding.UTF8); }

        public byte[] ToArray() { m_writer.Flush(); return m_stream.ToArray(); }

        public void WriteBoolean(bool value) { m_writer.Write(value); }
        public void WriteInt32(int value) { m_writer.Write(value); }
        public void WriteUInt32(uint value) { m_writer.Write(value); }
        public void WriteStatusCode(StatusCode value) { m_writer.Write(value.Code); }

        public void WriteString(string value)
        {
            // A string is a presence flag, then BinaryWriter's 7-bit length prefix and the UTF-8
            // bytes. OPC UA binary encoding instead writes an Int32 byte count, with -1 for null.
            m_writer.Write(value != null);
            if (value != null) m_writer.Write(value);
        }

        public void WriteByteString(byte[] value)
        {
            m_writer.Write(value != null ? value.Length : -1);
            if (value != null) m_writer.Write(value);
        }

        public void WriteNodeId(NodeId value) { WriteString(value != null ? value.ToString() : null); }

        public void WriteDataValue(DataValue value)
        {
            WriteVariant(value != null ? value.Value : null);
            WriteStatusCode(value != null ? value.StatusCode : new StatusCode(StatusCodes.Good));
            // Times are written with DateTime.ToBinary, which keeps the DateTimeKind. OPC UA
            // binary encoding instead uses an Int64 count of 100 ns ticks since 1601.
            m_writer.Write((value != null ? value.SourceTimestamp : DateTime.MinValue).ToBinary());
        }

        public void WriteVariant(object value)
        {
            if (value is Variant) value = ((Variant)value).Value;
            if (value == null) { m_writer.Write((byte)0); return; }
            if (value is Enum) value = Convert.ToInt32(value);
            // A float is widened to double, so it reads back as a double. OPC UA binary encoding
            // keeps Float as its own type.
            if (value is float) value = (double)(float)value;
            if (value is byte[]) { m_writer.Write((byte)6); WriteByteString((byte[])value); return; }
            Array array = value as Array;
            if (array != null)
            {
                // An array is marked by code 20 followed by its element code. OPC UA instead sets
                // the array bit (0x80) in the variant's encoding byte.
                m_writer.Write((byte)20);
                m_writer.Write(TypeCode(array.GetType().GetElementType()));
                m_writer.Write(array.Length);
                foreach (object item in array) WriteVariant(item);
                return;
            }
            byte code = TypeCode(value.GetType());
            m_writer.Write(code);
            switch (code)
            {
                case 1: m_writer.Write((bool)value); break;
                case 2: m_writer.Write((byte)value); break;
                case 3: m_writer.Write((int)value); break;
                case 4: m_writer.Write((uint)value); break;
                case 7: m_writer.Write((double)value); break;
                case 8: m_writer.Write(((DateTime)value).ToBinary()); break;
                case 9: WriteString(((XmlElement)value).OuterXml); break;
                case 10: WriteNodeId((NodeId)value); break;
                case 11:
                    ExtensionObject extension = (ExtensionObject)value;
                    WriteNodeId(extension.TypeId != null ? extension.TypeId.InnerNodeId : null);
                    WriteVariant(extension.Body);
                    break;
                case 12:
                    Argument argument = (Argument)value;
                    WriteString(argument.Name);
                    WriteNodeId(argument.DataType);
                    m_writer.Write(argument.ValueRank);
                    WriteString(argument.Description != null ? argument.Description.Text : null);
                    WriteVariant(argument.Value);
                    break;
                case 13: m_writer.Write(((StatusCode)value).Code); break;
                case 14: WriteString(((LocalizedText)value).Text); break;
                case 15: m_writer.Write((short)value); break;
                case 16: m_writer.Write((ushort)value); break;
                case 17: m_writer.Write((long)value); break;
                default: WriteString(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)); break;
            }
        }

        /// <summary>
        /// These codes are not the OPC UA built-in type ids: there Byte is 3 and Int32 is 6, while
        /// here they are 2 and 3.
        /// </summary>
        private static byte TypeCode(Type type)
        {
            if (type == typeof(bool)) return 1;
            if (type == typeof(byte)) return 2;
            if (type == typeof(int) || type.IsEnum) return 3;
            if (type == typeof(uint)) return 4;
            if (type == typeof(string)) return 5;
            if (type == typeof(byte[])) return 6;
            if (type == typeof(double) || type == typeof(float)) return 7;
            if (type == typeof(DateTime)) return 8;
            if (typeof(XmlElement).IsAssignableFrom(type)) return 9;
            if (type == typeof(NodeId)) return 10;
            if (type == typeof(ExtensionObject)) return 11;
            if (type == typeof(Argument)) return 12;
            if (type == typeof(StatusCode)) return 13;
            if (type == typeof(LocalizedText)) return 14;
            if (type == typeof(short)) return 15;
            if (type == typeof(ushort)) return 16;
            if (type == typeof(long)) return 17;
            if (type == typeof(object) || type == typeof(Variant)) return 0;
            return 5;
        }
    }

    /// <summary>Reads the values of a message.</summary>
    public class MessageDecoder
    {
        private readonly BinaryReader m_reader;

        public MessageDecoder(byte[] body) { m_reader = new BinaryReader(new MemoryStream(body), Encoding.UTF8); }

        public bool ReadBoolean() { return m_reader.ReadBoolean(); }
        public int ReadInt32() { return m_reader.ReadInt32(); }
        public uint ReadUInt32() { return m_reader.ReadUInt32(); }
        public StatusCode ReadStatusCode() { return new StatusCode(m_reader.ReadUInt32()); }
        public string ReadString() { return m_reader.ReadBoolean() ? m_reader.ReadString() : null; }

        public byte[] ReadByteString()
        {
            int length = m_reader.ReadInt32();
            return length < 0 ? null : m_reader.ReadBytes(length);
        }

        public NodeId ReadNodeId() { return NodeId.Parse(ReadString()); }

        public DataValue ReadDataValue()
        {
            object value = ReadVariant();
            StatusCode status = ReadStatusCode();
            return new DataValue(value, status, DateTime.FromBinary(m_reader.ReadInt64()));
        }

        public object ReadVariant()
        {
            byte code = m_reader.ReadByte();
            switch (code)
            {
                case 0: return null;
                case 1: return m_reader.ReadBoolean();
                case 2: return m_reader.ReadByte();
                case 3: return m_reader.ReadInt32();
                case 4: return m_reader.ReadUInt32();
                case 5: return ReadString();
                case 6: return ReadByteString();
                case 7: return m_reader.ReadDouble();
                case 8: return DateTime.FromBinary(m_reader.ReadInt64());
                case 9:
                    var document = new XmlDocument();
                    document.LoadXml(ReadString());
                    return document.DocumentElement;
                case 10: return ReadNodeId();
                case 11:
                    NodeId typeId = ReadNodeId();
                    return new ExtensionObject(typeId, ReadVariant());
                case 12:
                    var argument = new Argument { Name = ReadString(), DataType = ReadNodeId(), ValueRank = m_reader.ReadInt32() };
                    string description = ReadString();
                    argument.Description = description != null ? new LocalizedText(description) : null;
                    argument.Value = ReadVariant();
                    return argument;
                case 13: return new StatusCode(m_reader.ReadUInt32());
                case 14: return new LocalizedText(ReadString());
                case 15: return m_reader.ReadInt16();
                case 16: return m_reader.ReadUInt16();
                case 17: return m_reader.ReadInt64();
                case 20:
                    Type elementType = ElementType(m_reader.ReadByte());
                    int length = m_reader.ReadInt32();
                    Array array = Array.CreateInstance(elementType, length);
                    for (int i = 0; i < length; i++) array.SetValue(ReadVariant(), i);
                    return array;
                default:
                    throw new ServiceResultException(StatusCodes.BadCommunicationError, "Unknown value type " + code);
            }
        }

        private static Type ElementType(byte code)
        {
            switch (code)
            {
                case 1: return typeof(bool);
                case 2: return typeof(byte);
                case 3: return typeof(int);
                case 4: return typeof(uint);
                case 5: return typeof(string);
                case 6: return typeof(byte[]);
                case 7: return typeof(double);
                case 8: return typeof(DateTime);
                case 9: return typeof(XmlElement);
                case 10: return typeof(NodeId);
                case 11: return typeof(ExtensionObject);
                case 12: return typeof(Argument);
                case 13: return typeof(StatusCode);
                case 14: return typeof(LocalizedText);
                case 15: return typeof(short);
                case 16: return typeof(ushort);
                case 17: return typeof(long);
                default: return typeof(object);
            }
        }
    }
}
