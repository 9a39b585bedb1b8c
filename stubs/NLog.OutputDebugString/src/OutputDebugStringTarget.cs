// Stand-in for NLog.Targets.OutputDebugStringTarget from the NLog.OutputDebugString package (not served here).
using System.Runtime.InteropServices;

namespace NLog.Targets
{
    /// <summary>
    /// Writes each rendered log event to the debug output through kernel32's OutputDebugString
    /// (under Mono the stand-in libkernel32.so writes it to the standard error stream).
    /// </summary>
    [Target("OutputDebugString")]
    public sealed class OutputDebugStringTarget : TargetWithLayout
    {
        public OutputDebugStringTarget(string name)
        {
            Name = name;
        }

        protected override void Write(LogEventInfo logEvent)
        {
            OutputDebugString(RenderLogEvent(Layout, logEvent));
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, EntryPoint = "OutputDebugStringW")]
        private static extern void OutputDebugString(string message);
    }
}
