/*
 * Mutable record of a title, a ReferenceIdentifier and an unsigned version number, each exposed
 * through a plain getter and setter with no checks.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;

public class ReferenceRecord
{
    private string title;
    private ReferenceIdentifier identifier;
    /// <summary>
    /// Unsigned, so it is never negative, and it reads 0 until SetVersion is called.
    /// </summary>
    private uint version;

    public string GetTitle()
    {
        return title;
    }

    public void SetTitle(string value)
    {
        title = value;
    }

    public ReferenceIdentifier GetIdentifier()
    {
        return identifier;
    }

    public void SetIdentifier(ReferenceIdentifier value)
    {
        identifier = value;
    }

    public uint GetVersion()
    {
        return version;
    }

    public void SetVersion(uint value)
    {
        version = value;
    }
}
