// Stand-in for the FDI data values (FDI host libraries, namespace Fdi.DataTypes): a value with its
// kind, and the typed values the host hands to a UIP.
using System;

namespace Fdi.DataTypes
{
    public abstract class DataValue
    {
        /// <summary>The kind of the value.</summary>
        public abstract DataType DataType { get; }

        /// <summary>The value held, untyped.</summary>
        public object Value { get; set; }

        public override string ToString() => Convert.ToString(Value);
    }

    public abstract class DataValue<T> : DataValue
    {
        protected DataValue()
        {
        }

        protected DataValue(T value)
        {
            Value = value;
        }

        public new T Value
        {
            get => base.Value is T value ? value : default(T);
            set => base.Value = value;
        }
    }

    public class NullValue : DataValue
    {
        public override DataType DataType => DataType.Null;
    }

    public class BooleanValue : DataValue<bool>
    {
        public BooleanValue() { }
        public BooleanValue(bool value) : base(value) { }
        public override DataType DataType => DataType.Boolean;
    }

    public class ByteValue : DataValue<byte>
    {
        public ByteValue() { }
        public ByteValue(byte value) : base(value) { }
        public override DataType DataType => DataType.Byte;
    }

    public class IntValue : DataValue<int>
    {
        public IntValue() { }
        public IntValue(int value) : base(value) { }
        public override DataType DataType => DataType.Int;
    }

    public class UIntValue : DataValue<uint>
    {
        public UIntValue() { }
        public UIntValue(uint value) : base(value) { }
        public override DataType DataType => DataType.UInt;
    }

    public class LongValue : DataValue<long>
    {
        public LongValue() { }
        public LongValue(long value) : base(value) { }
        public override DataType DataType => DataType.Long;
    }

    public class ULongValue : DataValue<ulong>
    {
        public ULongValue() { }
        public ULongValue(ulong value) : base(value) { }
        public override DataType DataType => DataType.ULong;
    }

    public class FloatValue : DataValue<float>
    {
        public FloatValue() { }
        public FloatValue(float value) : base(value) { }
        public override DataType DataType => DataType.Float;
    }

    public class DoubleValue : DataValue<double>
    {
        public DoubleValue() { }
        public DoubleValue(double value) : base(value) { }
        public override DataType DataType => DataType.Double;
    }

    public class StringValue : DataValue<string>
    {
        public StringValue() { }
        public StringValue(string value) : base(value) { }
        public override DataType DataType => DataType.String;
    }

    public class DateTimeValue : DataValue<DateTime>
    {
        public DateTimeValue() { }
        public DateTimeValue(DateTime value) : base(value) { }
        public override DataType DataType => DataType.DateTime;
    }

    public class ByteStringValue : DataValue<byte[]>
    {
        public ByteStringValue() { }
        public ByteStringValue(byte[] value) : base(value) { }
        public override DataType DataType => DataType.ByteString;
    }

    /// <summary>
    /// An entry of an enumeration: its value, its text (as an EUInfo, the display name) and descriptor. UIPs take an
    /// EnumeratedList value as an EUInfo.
    /// </summary>
    public class EnumEntry : EUInfo
    {
        public EnumEntry(long value, LocalizedText text)
            : base((int)value, text, null)
        {
            Value = value;
        }

        public long Value { get; set; }

        public LocalizedText Descriptor { get; set; }
    }

    public class EnumValue : DataValue<EnumEntry>
    {
        public EnumValue() { }
        public EnumValue(EnumEntry value) : base(value) { }
        public override DataType DataType => DataType.EnumeratedList;
    }

    /// <summary>A text with its locale.</summary>
    public class LocalizedText
    {
        public LocalizedText(string text, string locale)
        {
            Text = text;
            Locale = locale;
        }

        public string Text { get; set; }

        public string Locale { get; set; }

        public override string ToString() => Text;
    }

    /// <summary>The values of an array.</summary>
    public class ArrayValue<T> : DataValue<FdiList<T>> where T : DataValue
    {
        public ArrayValue() : base(new FdiList<T>()) { }
        public ArrayValue(T[] values) : base(new FdiList<T>(values)) { }
        public override DataType DataType => DataType.Array;
    }

    /// <summary>A low and high limit.</summary>
    public class Range<T>
    {
        public Range(DataValue<T> low, DataValue<T> high)
        {
            Low = low;
            High = high;
        }

        public DataValue<T> Low { get; set; }

        public DataValue<T> High { get; set; }
    }

    public class RangeValue<T> : DataValue<Range<T>>
    {
        public RangeValue() { }
        public RangeValue(Range<T> value) : base(value) { }
        public override DataType DataType => DataType.Range;
    }

    public class SByteValue : DataValue<sbyte>
    {
        public SByteValue() { }
        public SByteValue(sbyte value) : base(value) { }
        public override DataType DataType => DataType.SByte;
    }

    public class ShortValue : DataValue<short>
    {
        public ShortValue() { }
        public ShortValue(short value) : base(value) { }
        public override DataType DataType => DataType.Short;
    }

    public class UShortValue : DataValue<ushort>
    {
        public UShortValue() { }
        public UShortValue(ushort value) : base(value) { }
        public override DataType DataType => DataType.UShort;
    }

    public class TimeSpanValue : DataValue<TimeSpan>
    {
        public TimeSpanValue() { }
        public TimeSpanValue(TimeSpan value) : base(value) { }
        public override DataType DataType => DataType.TimeSpan;
    }

    public class BinaryValue : DataValue<byte[]>
    {
        public BinaryValue() { }
        public BinaryValue(byte[] value) : base(value) { }
        public override DataType DataType => DataType.Binary;
    }

    public class LocalizedTextValue : DataValue<LocalizedText>
    {
        public LocalizedTextValue() { }
        public LocalizedTextValue(LocalizedText value) : base(value) { }
        public override DataType DataType => DataType.LocalizedText;
    }

    /// <summary>Engineering unit information: its id, display name and description.</summary>
    public class EUInfo
    {
        public EUInfo(int unitId, LocalizedText displayName, LocalizedText description)
        {
            UnitId = unitId;
            DisplayName = displayName;
            Description = description;
        }

        public int UnitId { get; set; }

        public LocalizedText DisplayName { get; set; }

        public LocalizedText Description { get; set; }
    }

    public class EUInfoValue : DataValue<EUInfo>
    {
        public EUInfoValue() { }
        public EUInfoValue(EUInfo value) : base(value) { }
        public override DataType DataType => DataType.EUInfo;
    }

    /// <summary>The access a user has to a node.</summary>
    [Flags]
    public enum AccessRight
    {
        None = 0,
        Read = 1,
        Write = 2,
    }

    public class AccessRightsValue : DataValue<AccessRight>
    {
        public AccessRightsValue() { }
        public AccessRightsValue(AccessRight value) : base(value) { }
        public override DataType DataType => DataType.AccessRights;
    }
}
