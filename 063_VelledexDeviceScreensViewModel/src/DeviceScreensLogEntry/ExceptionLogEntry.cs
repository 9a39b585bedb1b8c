using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.DeviceScreensLogEntry
{
    /// <summary>
    /// Error entry for an exception caught in a device screen class: the message names the place it
    /// was caught, the category the class, and the exception itself is kept under "Exception".
    /// </summary>
    public class ExceptionLogEntry : LogEntry
    {
        public ExceptionLogEntry(Exception exception, Type sourceType, string location)
            : base(string.Format("{0}: {1}", location, exception.Message), new List<string> { sourceType.Name }, TraceEventType.Error)
        {
            ExtendedProperties.Add("Exception", exception);
        }
    }
}
