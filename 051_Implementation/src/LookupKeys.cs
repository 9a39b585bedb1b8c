/// <summary>
/// Names of keys used to look up values.
/// </summary>
public static class LookupKeys
{
    /// <summary>
    /// Key name used to look up a system id value.
    /// </summary>
    public const string SystemIdName = "SystemId";

    /// <summary>
    /// Key name used to look up an unsolicited action id value.
    /// </summary>
    public const string ImsUnsolicitedActionIdName = "ImsUnsolicitedActionId";
}
