namespace Velledex.CCS.Common.Logging.Interfaces{
    /// <summary>
    /// Category names for the categories of a log entry; the values are matched as plain strings.
    /// </summary>
    public class LoggerCategories
    {
        //
        // Summary: 
        //     Defines constant that identifies General
        public const string General = "General";        
        //
        // Summary: 
        //     Defines constant that identifies builtin category
        public const string BuiltinSupport = "BuiltinSupport";
        //
        // Summary: 
        //     Defines constant that identifies manager category
        public const string SubscriptionManager = "SubscriptionManager";
        //
        // Summary: 
        //     Defines constant that identifies workspace storage category
        public const string WorkspaceStorage = "WorkspaceStorage";
    }
}
