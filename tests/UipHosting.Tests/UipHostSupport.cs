/*
 * Records each of the frame's trace calls as one text line in a list that a test can inspect.
 */
using System.Collections.Generic;
using Fdi.Frame;

namespace UipHosting.Tests
{
    /// <summary>The frame's trace, kept for the test's messages.</summary>
    internal class ListTrace : ITrace
    {
        public readonly List<string> Lines = new List<string>();
        /// <summary>
        /// The lock serializes adds, since List&lt;T&gt; is not safe for concurrent writers.
        /// </summary>
        public void TraceEvent(TraceEventTypes eventType, string source, string message) { lock (Lines) Lines.Add(eventType + " " + source + ": " + message); }
        public void TraceData(TraceEventTypes eventType, string source, string message, params object[] data) { lock (Lines) Lines.Add(eventType + " " + source + ": " + message + " " + string.Join(" ", data)); }
    }
}
