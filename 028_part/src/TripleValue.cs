/// <summary>
/// Each accessor pair maps to one field: Primary to hardwareRevision, Secondary to
/// softwareMajorRevision, Tertiary to softwareMinorRevision; all default to zero until set.
/// </summary>
public class TripleValue
{
    public ushort GetPrimary()
    {
        return hardwareRevision;
    }

    public void SetPrimary(ushort value)
    {
        hardwareRevision = value;
    }

    public ushort GetSecondary()
    {
        return softwareMajorRevision;
    }

    public void SetSecondary(ushort value)
    {
        softwareMajorRevision = value;
    }

    public ushort GetTertiary()
    {
        return softwareMinorRevision;
    }

    public void SetTertiary(ushort value)
    {
        softwareMinorRevision = value;
    }

    private ushort hardwareRevision;
    private ushort softwareMajorRevision;
    private ushort softwareMinorRevision;
}
