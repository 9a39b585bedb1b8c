using System;

namespace Velledex.CdbServices.CdbHrdwInterfaces
{
    /// <summary>
    /// Status indications the CDB board pushes on its own.
    /// </summary>
    public static class IHrdwStatus
    {
        /// <summary>
        /// Board state carried by a status indication (one byte).
        /// </summary>
        public enum ECdbStatus : byte
        {
            CdbStateUnknown = 0,
            CdbStateInit = 1,
            CdbStateIdle = 2,
            CdbStateSafe = 3,
            CdbStateFault = 4,
            CdbStateOperational = 5,
            CDB_STATUS_NOT_CONF = 6,
            CDB_STATUS_NO_COMM = 7,
            CDB_STATUS_FF_BUSY = 8,
            CDB_STATUS_WAIT = 9,
            CDB_STATUS_FF_OFF = 10
        }

        public class EvArgsCdbStatus : EventArgs
        {
            public ECdbStatus m_Status { get; private set; }

            public EvArgsCdbStatus(ECdbStatus status)
            {
                m_Status = status;
            }
        }

        public delegate void StatusEventHandler(object sender, EvArgsCdbStatus indication);

        public interface ICdbStatus
        {
            event StatusEventHandler evStatusIndicationReceived;
        }
    }
}
