/// <summary>
/// These are all the configuration parameters for the HartModemdriver library.
/// </summary>
internal static class ConfigKeys
{
    #region Constants
    /// <summary>
    /// Configuration parameter for BaudRate.
    /// </summary>
    public const string BaudRate = "BaudRate";

    /// <summary>
    /// Configuration parameter for Master Type.
    /// </summary>
    public const string MasterType = "MasterType";

    /// <summary>
    /// Configuration parameter for Retries.
    /// </summary>
    public const string RetryCount = "RetryCount";

    /// <summary>
    /// Configuration parameter for Hart modem Com port Address.
    /// </summary>
    public const string CommPortAddress = "CommPortAddress";

    /// <summary>
    /// Configuration parameter for Timeout.
    /// </summary>
    public const string Timeout = "Timeout";
    #endregion
}
