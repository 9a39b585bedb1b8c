using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;

#region class DependencyEndDefaulting

/// <summary>
/// This class provides common functionality for marking the end of something
/// being dependend upon, along with the data identifier
/// </summary>
/// <seealso cref="IDependencyRelation" />
/// <seealso cref="IDependencyRecord" />
/// <seealso cref="IFormattable" />
public class DependencyEndDefaulting : IDependencyRelation, IDependencyRecord, IFormattable
{
    #region Instance Variables

    /// <summary>
    /// The data identifier
    /// </summary>
    private IdedValueItemReferenceIdentifier dataId;

    #endregion

    #region Accessors

    /// <summary>
    /// Gets the data identifier.
    /// </summary>
    /// <returns>
    /// The data identifier.
    /// </returns>
    public IdedValueItemReferenceIdentifier GetReferenceId()
    {
        return this.dataId;
    }

    /// <summary>
    /// Sets the data identifier.
    /// </summary>
    /// <param name="value">The data identifier.</param>
    private void SetReferenceId(IdedValueItemReferenceIdentifier value)
    {
        this.dataId = value;
    }

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="DependencyEndDefaulting"/> class.
    /// </summary>
    /// <param name="dataId">The data identifier.</param>
    public DependencyEndDefaulting(IdedValueItemReferenceIdentifier dataId)
    {
        // No null check is made, so an end marker with no identifier can be built and is only
        // caught by later comparisons.
        this.SetReferenceId(dataId);
    }

    #endregion

    /// <summary>
    /// Determines whether the specified record starts defaulting the same data item.
    /// </summary>
    /// <param name="other">The other.</param>
    /// <returns><c>true</c>, if the same <c>false</c> otherwise.</returns>
    public bool DependsOn(IDependencyRecord other)
    {
        // Marks where defaulting of one data item ends; pairing is by the item's identifier, not
        // by instance.
        bool isEquals = false;

        var dependencyRecord = other as DependencyStartDefaultingRecord;

        // Only a DependencyStartDefaultingRecord for an equal identifier matches. If the start
        // record's identifier is null, this throws NullReferenceException rather than returning
        // false.
        if (dependencyRecord != null && dependencyRecord.ReferenceIdentifier.Equals(this.GetReferenceId()))
        {
            isEquals = true;
        }

        return isEquals;
    }

    /// <summary>
    /// Returns a <see cref="System.String" /> that represents this instance.
    /// </summary>
    /// <param name="indentationCount">The indentation count.</param>
    /// <param name="formatter">The formatter.</param>
    /// <returns>
    /// A <see cref="System.String" /> that represents this instance.
    /// </returns>
    public string Format(uint indentationCount, IFormatter formatter)
    {
        var spaces = formatter.GetIndentation(indentationCount);

        // The identifier is passed to the formatter as stored; it is not checked for null at
        // construction.
        return string.Format("{0}DependencyEndDefaulting [{1}]", spaces, formatter.Format(this.GetReferenceId(), 0));
    }
}
#endregion
