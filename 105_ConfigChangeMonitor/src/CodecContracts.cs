// The kinds of the FF value codecs; each codec reads and writes its values through IIndexedValueAccessor.

/// <summary>Base of the FF codecs of a whole-byte value.</summary>
public abstract class BaseCodec
{
}

/// <summary>Codec of an FF integer.</summary>
public interface IIntegerCodec
{
}

/// <summary>Codec of an FF date and time.</summary>
public interface IEventNotifier
{
}
