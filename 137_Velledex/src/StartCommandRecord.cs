using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Contains information about a Command DependencyRecord
/// </summary>
public class StartCommandRecord : IDependencyRecord, IFormattable
{
    private CommandListElement _commandListElement;

    /// <summary>
    /// CommandListElement
    /// </summary>
    public CommandListElement GetCommand()
    {
        return _commandListElement;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="commandListElement"></param>
    public StartCommandRecord(CommandListElement commandListElement)
    {
        _commandListElement = commandListElement;
    }

    #region System.Object Overrides

    /// <summary>
    /// Determines whether the specified Object is equal to the current Object.
    /// </summary>
    /// <param name="obj"></param>
    /// <returns>true if the specified Object is equal to the current Object; otherwise, false.</returns>
    public override bool Equals(object obj)
    {
        // Only another StartCommandRecord can compare equal, and null or any other type gives
        // false.
        var commandStart = obj as StartCommandRecord;

        if (commandStart != null)
            return ((object)GetCommand()).Equals(commandStart.GetCommand());

        return false;
    }

    /// <summary>
    /// Serves as a hash function for a particular Object type.
    /// </summary>
    /// <returns>GetHashCode() returns System.Int32.</returns>
    public override int GetHashCode()
    {
        // This matches Equals, so equal records hash alike. It throws if the command is null.
        return GetCommand().GetHashCode();
    }

    #endregion
	
    #region INSERT_TEXT

    public string Format(uint indentationCount, IFormatter formatter)
    {
        string indentation = formatter.GetIndentation(indentationCount);

        return string.Format("{0}DependencyStartCommand [{1}]", 
                             indentation,
                             formatter.Format(GetCommand(), 0));
    }

    #endregion  
}
