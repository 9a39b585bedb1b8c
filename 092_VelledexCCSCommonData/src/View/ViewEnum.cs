namespace Velledex.CCS.Common.Data.View
{
    /// <summary>
    /// Online is zero and therefore the default view.
    /// </summary>
    public enum ViewEnum
    {
        Online,

        Offline,

        Historic,

        Template,

        Conventional,

        EDIT,

        // Other spellings of the members above.
        RuntimeView = Online,
        ConfigurationView = Offline,
    }
}
