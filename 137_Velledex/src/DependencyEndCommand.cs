using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Common.Logging.Interfaces;

#region class DependencyEndCommand

/// <summary>
/// This class provides common function to detect the End of a command,
/// Used to determine if something is dependend upon a command.
/// </summary>
/// <seealso cref="IDependencyRelation" />
/// <seealso cref="IDependencyRecord" />
/// <seealso cref="IFormattable" />
public class DependencyEndCommand : IDependencyRelation, IDependencyRecord, IFormattable
{
    #region Instance Variables

    /// <summary>
    /// The command list element
    /// </summary>
    private CommandListElement commandListElement;

    #endregion

    #region Accessors

    /// <summary>
    /// Gets the command list element.
    /// </summary>
    /// <returns>
    /// The command list element.
    /// </returns>
    public CommandListElement GetCommandElement()
    {
        return this.commandListElement;
    }

    /// <summary>
    /// Sets the command list element.
    /// </summary>
    /// <param name="value">The command list element.</param>
    private void SetCommandElement(CommandListElement value)
    {
        this.commandListElement = value;
    }

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="DependencyEndCommand"/> class.
    /// </summary>
    /// <param name="commandListElement">The command list element.</param>
    public DependencyEndCommand(CommandListElement commandListElement)
    {
        this.SetCommandElement(commandListElement);
    }

    #endregion

    /// <summary>
    /// Determines whether the specified record starts the same command.
    /// </summary>
    /// <param name="other">The other.</param>
    /// <returns><c>true</c>, if the same <c>false</c> otherwise.</returns>
    public bool DependsOn(IDependencyRecord other)
    {
        // Used to pair this end marker with the start record it closes; any other record type
        // gives false.
        bool isEquals = false;

        var dependencyRecord = other as StartCommandRecord;

        // Only a StartCommandRecord for an equal command matches. A null command makes this throw
        // NullReferenceException rather than return false.
        if (dependencyRecord != null && dependencyRecord.GetCommand().Equals(this.GetCommandElement()))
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

        // The command element is passed to the formatter as stored and may be null.
        return string.Format("{0}DependencyEndCommand [{1}]", spaces, formatter.Format(this.GetCommandElement(), 0));
    }
}
#endregion
