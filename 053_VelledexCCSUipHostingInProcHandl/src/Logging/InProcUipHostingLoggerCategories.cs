namespace Velledex.CCS.UipHosting.InProc.Handler.Logging
{
    /// <summary>
    /// Logger categories class. Defines constant names of group of categories that used to determine where the log messages will go.
    /// </summary>
    public class InProcUipHostingLoggerCategories
    {
        /// <summary>
        /// InProcUipHosting Trace Category.
        /// </summary>
        public const string InProcUipHosting = "InProcUipHosting";
    }
}
