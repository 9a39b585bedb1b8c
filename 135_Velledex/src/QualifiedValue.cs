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
    /// <param name="dq">The data quality.</param>
    public void SetQuality(DataQuality dq)
    {
        this.quality = dq;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="QualifiedValue"/> class.
    /// </summary>
    /// <param name="rid">The rid.</param>
    /// <param name="value">The value.</param>
    /// <param name="dq">The dq.</param>
    public QualifiedValue(IdedValueItemReferenceIdentifier rid, object value, DataQuality dq)
    {
        this.identifier = rid;
        this.data = value;
        this.quality = dq;
    }
}
