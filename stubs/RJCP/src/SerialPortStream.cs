// Stand-in for RJCP.IO.Ports.SerialPortStream (RJCP SerialPortStream library): a serial port as a
// stream, handed on to System.IO.Ports.SerialPort.
using System;
using System.IO;
using System.IO.Ports;

namespace RJCP.IO.Ports
{
    public class SerialPortStream : Stream
    {
        private readonly SerialPort m_Port = new SerialPort();

        public SerialPortStream()
        {
        }

        public SerialPortStream(string port, int baud, int data, Parity parity, StopBits stopbits)
        {
            m_Port.PortName = port;
            m_Port.BaudRate = baud;
            m_Port.DataBits = data;
            m_Port.Parity = (System.IO.Ports.Parity) parity;
            m_Port.StopBits = stopbits == StopBits.One ? System.IO.Ports.StopBits.One
                : stopbits == StopBits.One5 ? System.IO.Ports.StopBits.OnePointFive : System.IO.Ports.StopBits.Two;
        }

        /// <summary>
        /// PortName has no setter in this stub, so a port built with the parameterless constructor
        /// keeps the default name of SerialPort; in RJCP SerialPortStream, PortName, like BaudRate
        /// and the other line settings, can be set before Open.
        /// </summary>
        public string PortName => m_Port.PortName;

        public override int ReadTimeout
        {
            get { return m_Port.ReadTimeout; }
            set { m_Port.ReadTimeout = value; }
        }

        public int BytesToRead => m_Port.IsOpen ? m_Port.BytesToRead : 0;

        public void Open()
        {
            m_Port.Open();
        }

        /// <summary>
        /// Closes the port; Open opens it again.
        /// </summary>
        public override void Close()
        {
            if (m_Port.IsOpen)
                m_Port.Close();
        }

        /// <summary>
        /// Reads what has arrived, waiting up to ReadTimeout for the first byte (TimeoutException when none comes).
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            return m_Port.Read(buffer, offset, count);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            m_Port.Write(buffer, offset, count);
        }

        /// <summary>
        /// Waits until all written bytes have left the driver.
        /// </summary>
        public override void Flush()
        {
            if (m_Port.IsOpen)
                m_Port.BaseStream.Flush();
        }

        public void DiscardOutBuffer()
        {
            m_Port.DiscardOutBuffer();
        }

        public override bool CanRead => m_Port.IsOpen;
        public override bool CanWrite => m_Port.IsOpen;
        public override bool CanSeek => false;
        public override long Length => throw new NotSupportedException();
        public override long Position
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                m_Port.Dispose();
            base.Dispose(disposing);
        }
    }
}
