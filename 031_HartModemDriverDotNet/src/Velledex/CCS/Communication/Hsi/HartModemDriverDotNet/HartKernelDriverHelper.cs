/*
 * Adds the registry lookup that RegisterSymbolicLink needs and an asynchronous shutdown path.
 * GetComPortNameFromRegistry does a reverse search of the SERIALCOMM device map: it returns the
 * value name whose data equals the given port name, or an empty string when none matches.
 * Deinitialize2 logs and starts a named thread that runs Cleanup. Cleanup disposes the shared
 * driver object and clears the static field that Driver reads.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Velledex.CCS.Common.Logging.Interfaces;
using Microsoft.Win32;

namespace Velledex.CCS.Communication.Hsi.HartModemDriverDotNet
{
    /// <summary>
    /// Helper functions for the HartKernelDriver
    /// </summary>
    internal partial class HartKernelDriver
    {
        /// <summary>
        /// Get the device name that the serial comm map of the Registry links to the given port name
        /// </summary>
        /// <param name="aPortName">The port name.</param>
        private string GetComPortNameFromRegistry(string aPortName)
        {
            // Stays empty when the key is missing, has no values, or no value matches.
            string portLinkName = "";
            string[] subKeyNames = null;
            int i = 0;
            string portName = null;
            try
            {
                // Under this key, value names are device names and value data are port names. For
                // example, a value "\Device\Serial0" with data "COM1" makes a lookup of "COM1"
                // return "\Device\Serial0".
                RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DEVICEMAP\SERIALCOMM");
                if (regKey != null && regKey.ValueCount > 0)
                {
                    subKeyNames = regKey.GetValueNames();
                    while (i < subKeyNames.Length)
                    {
                        portName = subKeyNames[i];
                        // The comparison is exact and case-sensitive, and the first matching value
                        // wins.
                        if (aPortName.Equals(regKey.GetValue(portName).ToString()))
                        {
                            portLinkName = portName;
                            break;
                        }

                        i++;
                    }
                }
            }
            catch (Exception ex)
            {
                var logEntry = new LogEntry("An error occurred while getting the com port symbolic link name.", new List<string> { "HartModem" }, null, System.Diagnostics.TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                logger.Log(logEntry);
                // The exception is rethrown after logging, so RegisterSymbolicLink's caller
                // receives it.
                throw;
            }

            return portLinkName;
        }

        /// <summary>
        /// Closes the driver kernel.
        /// </summary>
        public void Deinitialize2()
        {
            var logEntry = new LogEntry("HartKernelDriverFdo Deinitialize(...)", new List<string> { "HartModem" }, null, System.Diagnostics.TraceEventType.Error);
            logger.Log(logEntry);

            // Returns without waiting; disposal happens on the new thread, possibly after this
            // call has returned.
            Thread var = new Thread(Cleanup);
            var.Name = "HartKernelDriverFdo DeInitialize Thread";
            var.Start();
        }

        /// <summary>
        /// Cleanup Thread Function for Deinitialize2()
        /// </summary>
        private void Cleanup()
        {
            try
            {
                // The loop runs at most once, because the field is set to null after disposing.
                // Exceptions are logged only while a logger is still set.
                while (mHartDriverKernelFdo is IDisposable)
                {
                    ((IDisposable)mHartDriverKernelFdo).Dispose();
                    mHartDriverKernelFdo = null;
                }
            }
            catch (Exception ex)
            {
                if (logger != null)
                {
                    var logEntry = new LogEntry("HartKernelDriverFdo Cleanup(...)", new List<string> { "HartModem" }, null, System.Diagnostics.TraceEventType.Error);
                    logEntry.ExtendedProperties.Add("Exception", ex);
                    logger.Log(logEntry);
                }
            }
        }
    }
}
