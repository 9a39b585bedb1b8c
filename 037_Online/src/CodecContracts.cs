// The kinds of value codecs; each codec reads and writes its values through IIndexedValueAccessor.

/// <summary>Codec of a value that takes whole bytes (boolean, constant byte).</summary>
public interface IScalarCodec
{
}

/// <summary>Codec of a string that is padded to its field.</summary>
public interface IStringCodec
{
}

/// <summary>Codec of a string kept in a bit field.</summary>
public interface IStringCodec2
{
}

/// <summary>Codec of a string whose padding is configured.</summary>
public interface ITextPadding
{
}

/// <summary>Codec of a string written by a communication parameter write.</summary>
public interface IComParameterWrite
{
}

/// <summary>Codec of an unsigned value packed into bits.</summary>
public interface IBitFieldCodec
{
}

/// <summary>Codec of a byte array.</summary>
public interface IByteArrayCodec
{
}

/// <summary>Codec of a date and time value.</summary>
public interface IDateTimeCodec
{
}

/// <summary>Base of the codecs of a date.</summary>
public abstract class CodecBase
{
}

/// <summary>Base of the codecs of a date and time.</summary>
public abstract class ValueCodecBase
{
}

/// <summary>Base of the codecs of a packed string.</summary>
public abstract class StringBase
{
}
