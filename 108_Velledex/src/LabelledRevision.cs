/// <summary>
/// Mutable pairing of an unsigned revision number and a label, with plain getters and setters that
/// check nothing.
/// </summary>
public class LabelledRevision
{
    private uint revision;
    private string label;

    public uint GetRevision()
    {
        return revision;
    }

    public void SetRevision(uint value)
    {
        revision = value;
    }

    public string GetLabel()
    {
        return label;
    }

    public void SetLabel(string value)
    {
        label = value;
    }
}
