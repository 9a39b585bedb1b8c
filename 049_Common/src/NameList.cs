using System.Collections.Generic;

/// <summary>
/// This class defines the Commit Transaction Request data.
/// </summary>
public class NameList
{
    // Properties

    public IList<string> GetNames()
    {
        return names;
    }

    /// <summary>
    /// The list is stored by reference, so later changes by the caller show through.
    /// </summary>
    public void SetNames(IList<string> value)
    {
        names = value;
    }

    /// <summary>
    /// Flag is false until set, as for any bool field.
    /// </summary>
    public bool GetEnabled()
    {
        return enabled;
    }

    public void SetEnabled(bool value)
    {
        enabled = value;
    }

    // Fields

    private IList<string> names;

    private bool enabled;
}
