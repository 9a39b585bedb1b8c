/*
 * Plain data holder pairing a relation id string, a Guid and a byte Modbus unit id.
 */
using System;

namespace Velledex.Modbus.CommManager
{
    public class ConnectedDeviceInfo
    {
        public string CommunicationRelId { get; set; }

        public Guid CommId { get; set; }

        public byte UnitId { get; set; }
    }
}
