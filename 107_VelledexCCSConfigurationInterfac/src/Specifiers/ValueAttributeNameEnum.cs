namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    /// <summary>
    /// Members number implicitly from 0, so reordering them changes any stored numeric values.
    /// </summary>
    public enum ValueAttributeNameEnum
    {
        IsModified,
        Quality,
        TimeStamp,
    }
}
