/*
 * Extends TcpClient with what one Modbus TCP connection needs: target address and port, connection
 * and request timeouts, retry count, delay between requests, and a binary reader and writer over
 * the network stream. The constructor only stores these values and a fresh CommId; it does not
 * connect. Initialize must run after the socket is connected, since GetStream throws otherwise.
 * Dispose closes the reader, writer and stream before the base socket.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Velledex.Modbus.Common.Logger;

namespace uModbus.TCPDriver
{
    public class ModbusTCPClient : TcpClient
    {
        private Stream _Stream;
        public Guid CommId { get; }
        public BinaryReader Reader { get; private set; }
        public BinaryWriter Writer { get; private set; }
        public int ConnectionTimeout { get; set; }
        public int RequestTimeout { get; set; }
        public int NumOfRetryAttempts { get; set; }
        public int InterRequestDelay { get; set; }
        public IPAddress IPAddress { get; set; }

        public int Port { get; set; }

        public ModbusTCPClient(IPAddress ipAddress, int port, int connectiontimeout,int requestTimeout, int numofretryattempt, int interRequestDelay) : base()
        {
            // Each client gets its own Guid, fixed for its lifetime since CommId has no setter.
            CommId = Guid.NewGuid();
            IPAddress = ipAddress;
            Port = port;
            ConnectionTimeout = connectiontimeout;
            RequestTimeout = requestTimeout;
            NumOfRetryAttempts = numofretryattempt;
            InterRequestDelay = interRequestDelay;      
        }

        public void Initialize()
        {
            _Stream = GetStream();

            // Reader and writer wrap the same stream, so reads and writes go over the one socket.
            Reader = new BinaryReader(_Stream);
            Writer = new BinaryWriter(_Stream);

        }


        protected override void Dispose(bool disposing)
        {
            if (disposing) 
            {
                // Each close sits in its own try block, so a failure in one still lets the others
                // run and base.Dispose be reached.
                try
                {
                    if (Reader !=null)
                    {
                        Reader.Close();
                        // Nulling the reference stops a second Dispose call from closing it again.
                        Reader = null;
                    }
                }
                catch (Exception ex) 
                {
                    Logger.LogError("Exception captured while Modbus tcp binaryReader closing ::" + ex);
                }

                try
                {
                    if (Writer != null)
                    {
                        Writer.Close();
                        Writer = null;
                    }
                }
                catch ( Exception ex )
                {
                    Logger.LogError("Exception captured while Modbus tcp binaryWriter closing ::" + ex);

                }

                try
                {
                    if (_Stream != null) 
                    {
                        _Stream.Close();
                        _Stream = null;
                    }
                }
                catch(Exception ex)
                {
                    Logger.LogError("Exception captured while Modbus tcp stream closing ::" + ex);

                }
            }
            // Runs on both the disposing and the finalizer path, releasing the underlying socket.
            base.Dispose(disposing);
        }
    }


}
