/*
 * Wraps an RJCP SerialPortStream as an IPhysicalPort so the update code can open a port, send byte
 * frames, receive replies and close it, logging each step through CdbUpdateMgr.Log. The stream is
 * created once in a constructor and held for the object's life, and OpenPort has to run before
 * SendData or RcvData can use it. Reads use a 150 ms default timeout that RcvData may override for
 * a single call and then restores. Received data has its leading 0xFF bytes removed before the
 * count is returned.
 */
using Velledex.CdbServices.CdbUpdateInterfaces;
using Velledex.Orthrus.Logger;
using RJCP.IO.Ports;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Velledex.CdbServices.CdbUpdateImplementation
{
    internal class PhysicalSerialPort : IPhysicalPort
    {
        /// <summary>
        /// Its ReadTimeout stays at 150 ms except while RcvData runs with a caller-supplied
        /// timeout.
        /// </summary>
        readonly SerialPortStream m_SerialPort;
        public PhysicalSerialPort()
        {
            // Uses the library's default port name and line settings.
            m_SerialPort = new SerialPortStream() { ReadTimeout = 150 };
        }
        public PhysicalSerialPort(string portName, int baudRate, Parity parityBit, byte numDataBits, StopBits numStopBits)
        {
            m_SerialPort = new SerialPortStream(portName, baudRate, numDataBits, parityBit, numStopBits) { ReadTimeout = 150 };
        }
        public void OpenPort()
        {
            CdbUpdateMgr.Log($"Opening serial port: {m_SerialPort.PortName}",
                null,
                TraceEventType.Information,EVerbosity.Basic);
            m_SerialPort.Open();
            m_SerialPort.Flush();
        }
        public bool SendData(byte[] txData)
        {
            CdbUpdateMgr.Log($"Tx Data {BitConverter.ToString(txData)}",
                new Dictionary<string, object>() { { "Data :", BitConverter.ToString(txData) } },
                TraceEventType.Information, EVerbosity.Medium);
            // Unsent output is dropped first so the new frame is not queued behind stale bytes.
            m_SerialPort.DiscardOutBuffer();
            try
            {
                m_SerialPort.Write(txData, 0, txData.Length);
            }
            catch (Exception e)
            {
                CdbUpdateMgr.Log("Exception generated during sending data",
                    new Dictionary<string, object>() { { "Exception :", e } }, TraceEventType.Error,EVerbosity.Verbose);
                // Write failures are reported as false rather than thrown, and the exception is
                // only logged.
                return false;
            }
            return true;
        }
 
        /// <summary>
        /// Fills rxData from index 0 and returns the count of useful bytes. A positive ReadTimeout
        /// applies to this call only, and zero keeps the 150 ms default. For example, ReadTimeout
        /// 100 sleeps the thread 95 ms so the reply can arrive, then reads with a 100 ms timeout.
        /// Timeouts and other exceptions are logged, not thrown, and the count found so far is
        /// returned.
        /// </summary>
        public int RcvData(ref byte[] rxData, int ReadTimeout = 0)
        {
            int bytesRead = 0;
            if (ReadTimeout > 0)
            {
                m_SerialPort.ReadTimeout = ReadTimeout;
            }
            // Values 1 to 6 set the timeout but skip the sleep, since ReadTimeout - 5 would be at
            // most 1 ms.
            if (ReadTimeout > 6)
            {
                Thread.Sleep(ReadTimeout - 5);
            }
            try
            {
                bytesRead = m_SerialPort.Read(rxData, 0, rxData.Length);
                // Leading 0xFF bytes are skipped and the rest is shifted down to index 0. For
                // example, a read of FF FF 01 02 03 gives iFFs 2 and bytesRead 3, with rxData
                // starting 01 02 03. A read of only 0xFF bytes yields 0.
                if (bytesRead != 0)
                {
                    int iFFs;
                    for (iFFs = 0; iFFs < bytesRead; iFFs++)
                    {
                        if (rxData[iFFs] != 0xFF)
                            break;
                    }
                    bytesRead -= iFFs;
                    Buffer.BlockCopy(rxData, iFFs, rxData, 0, bytesRead);
                }
                if (bytesRead != 0)
                {
                    CdbUpdateMgr.Log($"RxData {BitConverter.ToString(rxData, 0, bytesRead)}",
                        new Dictionary<string, object>() { { "Data :", BitConverter.ToString(rxData) } },
                        TraceEventType.Information,EVerbosity.Medium);
                }
            }
            catch(TimeoutException)
            {
                if (bytesRead != 0)
                {
                    CdbUpdateMgr.Log($"Rx Data",
                        new Dictionary<string, object>() { { "Data :", BitConverter.ToString(rxData) } },
                        TraceEventType.Information, EVerbosity.Medium);
                }
            }
            catch(Exception e)
            {
                CdbUpdateMgr.Log("Exception generated during receiving data",
                    new Dictionary<string, object>() { { "Exception :", e } }, TraceEventType.Error,EVerbosity.Verbose);
                if (bytesRead != 0)
                {
                    CdbUpdateMgr.Log($"Rx Data before exception",
                        new Dictionary<string, object>() { { "Data :", BitConverter.ToString(rxData) } },
                        TraceEventType.Information, EVerbosity.Medium);

                    CdbUpdateMgr.Log($"Number of bytes to read {m_SerialPort.BytesToRead}",
                        null,
                        TraceEventType.Information, EVerbosity.Tracing);
                }
            }
            // Restores the default so a per-call timeout does not carry into later reads.
            m_SerialPort.ReadTimeout = 150;
            return bytesRead;
        }
        public void ClosePort()
        {
            CdbUpdateMgr.Log($"Closing serial port",
                null,
                TraceEventType.Information,EVerbosity.Basic);
            m_SerialPort.Close();
        }

        public void Flush()
        {
            m_SerialPort.Flush();
        }
    }
}
