using System.Xml.Linq;

/// <summary>
/// Class ColumnBreakResourceWriter.
/// </summary>
public class ColumnBreakResourceWriter : IStateWriter
{
    /// <summary>
    /// Gets the uid type.
    /// </summary>
    /// <returns>System.String.</returns>
    public string GetStateKey()
    {
        return "ColumnBreak";
    }

    /// <summary>
    /// Build the attributes and child elements of the UID xml element.
    /// </summary>
    /// <param name="arguments"></param>
    /// <param name="info"></param>
    public void WriteState(ParameterArguments arguments, ref AttributeReadInfo info)
    {
        // A column break has no attributes or content, so only an empty marker element is written.
        arguments.GetValueElement().Add(new XElement("ColumnBreak"));
    }
}
