/*
 * Names the output medium a logger is created for, numbered zero to four.
 */
namespace Velledex.Orthrus.Logger.LogHelpers
{
    public enum LoggingTarget
    {
        CONSOLE = 0,
        FILE = 1,
        DEBUG = 2,
        LOGCAT = 3,
        SIMPLE = 4
    }
}
