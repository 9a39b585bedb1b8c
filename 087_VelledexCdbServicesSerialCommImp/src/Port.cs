/*
 * Maps a one-based serial port number from 1 to 8 to an EPortId value and a device path. The
 * constructor sets all three read-only properties once, and no Port object exists for any other
 * number.
 */
using System;
using Velledex.CdbServices.SerialCommInterfaces;

namespace Velledex.CdbServices.SerialCommImplementation
{
    public class Port : IPort
    {
        public EPortId ePortId { get; private set; }
        public int iPortId { get; private set; }
        public string portName { get; private set; }

        /// <summary>
        /// Each case pairs number n with SerialPortn and a device name whose index is n-1. For
        /// example, portId 3 gives EPortId.SerialPort3 and "/dev/ttymxc2".
        /// </summary>
        public Port(int portId)
        {
            // The raw number is stored before validation, but an invalid number throws from the
            // switch, so no instance is ever returned with it.
            iPortId = portId;
            switch (portId)
            {
                case 1:
                    ePortId = EPortId.SerialPort1;
                    portName = "/dev/ttymxc0";
                    break;
                case 2:
                    ePortId = EPortId.SerialPort2;
                    portName = "/dev/ttymxc1";
                    break;
                case 3:
                    ePortId = EPortId.SerialPort3;
                    portName = "/dev/ttymxc2";
                    break;
                case 4:
                    ePortId = EPortId.SerialPort4;
                    portName = "/dev/ttymxc3";
                    break;
                case 5:
                    ePortId = EPortId.SerialPort5;
                    portName = "/dev/ttymxc4";
                    break;
                case 6:
                    ePortId = EPortId.SerialPort6;
                    portName = "/dev/ttymxc5";
                    break;
                case 7:
                    ePortId = EPortId.SerialPort7;
                    portName = "/dev/ttymxc6";
                    break;
                case 8:
                    ePortId = EPortId.SerialPort8;
                    portName = "/dev/ttymxc7";
                    break;

                // Any value outside 1 to 8, including 0 and negatives, ends construction with a
                // plain Exception.
                default:
                    throw new Exception("Exception: Invalid serial port ID");
            }
        }
    }
}
