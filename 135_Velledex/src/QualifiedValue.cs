using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;

/// <seealso cref="ValueBase" />
public class QualifiedValue : ValueBase
{
    private IdedValueItemReferenceIdentifier identifier;

    private object data;

    private DataQuality quality;

    /// <summary>
    /// Gets the value's reference identifier.
    /// </summary>
    /// <returns>
    /// The value's reference identifier.
    /// </returns>
    public IdedValueItemReferenceIdentifier GetIdentifier()
    {
        return this.identifier;
    }

    /// <summary>
    /// Gets the value.
    /// </summary>
    /// <returns>
    /// The value.
    /// </returns>
    public object GetData()
    {
        return this.data;
    }

    /// <summary>
    /// Gets the data quality.
    /// </summary>
    /// <returns>
    /// The data quality.
    /// </returns>
    public DataQuality GetQuality()
    {
        return this.quality;
    }

    /// <summary>
    /// Sets the data quality.
    /// </summary>
    /// <param name="quality">The data quality.</param>
    public void SetQuality(DataQuality quality)
    {
        this.quality = quality;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="QualifiedValue"/> class.
    /// </summary>
    /// <param name="identifier">The value's reference identifier.</param>
    /// <param name="value">The value.</param>
    /// <param name="quality">The data quality.</param>
    public QualifiedValue(IdedValueItemReferenceIdentifier identifier, object value, DataQuality quality)
    {
        this.identifier = identifier;
        this.data = value;
        this.quality = quality;
    }
}
