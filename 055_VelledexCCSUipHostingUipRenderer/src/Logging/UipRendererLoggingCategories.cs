/*
 * Holds the renderer's log category names as string constants, each equal to its own name. The log
 * entry classes add the same strings as literals, so these constants can be used to match their
 * categories.
 */
namespace Velledex.CCS.UipHosting.UipRenderer.Logging
{
    public class UipRendererLoggingCategories
    {
        public const string UipRenderer = "UipRenderer";
        public const string UipCustomAction = "UipCustomAction";
        /// <summary>
        /// Added by both UipControlServiceLogEntry and UipFrameLogEntry.
        /// </summary>
        public const string UipStandardAction = "UipStandardAction";
        public const string UipUserSettings = "UipUserSettings";
        public const string UipProgress = "UipProgress";
        public const string UipWindowShell = "UipWindowShell";
        public const string UipMessageBoxService = "UipMessageBoxService";
        public const string UipFrame = "UipFrame";
        public const string UipSecurity = "UipSecurity";
        public const string UipActionsModel = "UipActionsModel";
    }
}
