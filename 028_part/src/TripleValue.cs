/// <summary>
/// Each accessor pair maps to the field of its name; all default to zero until set.
/// </summary>
public class TripleValue
{
    public ushort GetPrimary()
    {
        return primary;
    }

    public void SetPrimary(ushort value)
    {
        primary = value;
    }

    public ushort GetSecondary()
    {
        return secondary;
    }

    public void SetSecondary(ushort value)
    {
        secondary = value;
    }

    public ushort GetTertiary()
    {
        return tertiary;
    }

    public void SetTertiary(ushort value)
    {
        tertiary = value;
    }

    private ushort primary;
    private ushort secondary;
    private ushort tertiary;
}
