using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;

/// <summary>
/// One entry the write handler parsed out of a device response. Only entries that carry a value
/// (<see cref="DdValueItem"/>) are stored and reported by the data source.
/// </summary>
public abstract class ParsedResponseEntry
{
}

/// <summary>
/// A parsed response entry holding a variable's value as the device returned it, with the quality
/// the parser gave it.
/// </summary>
public class DdValueItem : ParsedResponseEntry
{
    public DdValueItem(IdedValueItemReferenceIdentifier referenceId, object value, DataQuality quality)
    {
        ReferenceId = referenceId;
        Value = value;
        Quality = quality;
    }

    public IdedValueItemReferenceIdentifier ReferenceId { get; }

    public object Value { get; }

    public DataQuality Quality { get; }
}
