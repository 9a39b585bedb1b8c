using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Common.Logging.Interfaces;

#region class DependencyDetection

/// <summary>
/// This class provides common implementation to hold the dependency detection.
/// </summary>
/// <seealso cref="IDependencyRecord" />
/// <seealso cref="IFormattable" />
public class DependencyDetection : IDependencyRecord, IFormattable
{
    #region Instance Variables

    /// <summary>
    /// The name
    /// </summary>
    private string name;

    /// <summary>
    /// The record
    /// </summary>
    private IDependencyRecord record;

    #endregion

    #region Accessors

    /// <summary>
    /// Gets the name.
    /// </summary>
    /// <returns>
    /// The name.
    /// </returns>
    public string GetName()
    {
        return this.name;
    }

    /// <summary>
    /// Sets the name.
    /// </summary>
    /// <param name="value">The name.</param>
    private void SetName(string value)
    {
        this.name = value;
    }

    /// <summary>
    /// Gets the record.
    /// </summary>
    /// <returns>
    /// The record.
    /// </returns>
    public IDependencyRecord GetRecord()
    {
        return this.record;
    }

    /// <summary>
    /// Sets the record.
    /// </summary>
    /// <param name="value">The record.</param>
    private void SetRecord(IDependencyRecord value)
    {
        this.record = value;
    }

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="DependencyDetection"/> class.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="record">The record.</param>
    public DependencyDetection(string name, IDependencyRecord record)
    {
        this.SetName(name);
        this.SetRecord(record);
    }

    #endregion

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
        // Indentation comes from the formatter, so nested records line up by how deep they sit.
        var spaces = formatter.GetIndentation(indentationCount);

        // Name and record are shown as stored; neither is checked for null, and the formatter is
        // given the record even if it is null.
        return string.Format("{0}DependencyDetection [{1}, {2}]", spaces, this.GetName(), formatter.Format(this.GetRecord(), 0));
    }
}
#endregion
