using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Velledex.CdbServices.CdbHrdwInterfaces
{
    /// <summary>
    /// Turns a message received from the board into its event object: reads the header, creates the
    /// event registered for the signal and lets it read its payload. Confirmations whose classes
    /// live in the implementation assembly are registered from there.
    /// </summary>
    public static class EvFactory
    {
        private static readonly object Lock = new object();

        private static readonly Dictionary<EvCdbTrans.EDiagsSignals, Func<EvCdbTrans, EvCdbTrans>> Creators =
            new Dictionary<EvCdbTrans.EDiagsSignals, Func<EvCdbTrans, EvCdbTrans>>
            {
                { EvCdbTrans.EDiagsSignals.Q_SIG_DIAGS_SET_MODE_CNF, h => new CEvCdbSetModeCnf(h) },
                { EvCdbTrans.EDiagsSignals.Q_SIG_DIAGS_DC_VOLTAGE_CNF, h => new CEvCdbDcVoltageCnf(h) },
                { EvCdbTrans.EDiagsSignals.Q_SIG_DIAGS_VOLTAGE_HIGH_ACC_CNF, h => new CEvCdbDcVoltageHighAccCnf(h) },
                { EvCdbTrans.EDiagsSignals.Q_SIG_DIAGS_CURRENT_CNF, h => new CEvCdbCurrentCnf(h) },
                { EvCdbTrans.EDiagsSignals.Q_SIG_DIAGS_CURRENT_HIGH_ACC_CNF, h => new CEvCdbCurrentHighAccCnf(h) },
                { EvCdbTrans.EDiagsSignals.Q_SIG_DIAGS_NOISE_CNF, h => new CEvCdbNoiseCnf(h) },
                { EvCdbTrans.EDiagsSignals.Q_SIG_DIAGS_SIGNAL_CNF, h => new CEvCdbSignalCnf(h) }
            };

        /// <summary>
        /// Registers the event class of a signal (replacing an earlier registration).
        /// </summary>
        public static void Register(EvCdbTrans.EDiagsSignals signal, Func<EvCdbTrans, EvCdbTrans> create)
        {
            lock (Lock)
            {
                Creators[signal] = create;
            }
        }

        /// <summary>
        /// Returns the event for the message, or null when it is too short, its signal is not
        /// registered or its payload is cut short.
        /// </summary>
        public static EvCdbTrans GetEvent(IntPtr pData, ushort dataLen)
        {
            if (pData == IntPtr.Zero || dataLen < EvCdbTrans.HeaderSize)
            {
                return null;
            }

            byte[] data = new byte[dataLen];
            Marshal.Copy(pData, data, 0, dataLen);

            using (var stream = new MemoryStream(data))
            {
                var reader = new BinaryReader(stream);
                var header = new EvCdbTrans((EvCdbTrans.EDiagsSignals)reader.ReadByte(), 0, 0, 0);
                header.m_Handle.m_Channel = reader.ReadByte();
                header.m_Handle.m_UniqueId = reader.ReadByte();
                header.m_Handle.m_PcrId = EvCdbTrans.ReverseBytes(reader.ReadUInt32());

                Func<EvCdbTrans, EvCdbTrans> create;
                lock (Lock)
                {
                    if (!Creators.TryGetValue(header.m_EventSig, out create))
                    {
                        return null;
                    }
                }

                EvCdbTrans ev = create(header);
                try
                {
                    ev.Deserialize(ref reader);
                }
                catch (EndOfStreamException)
                {
                    return null;
                }
                return ev;
            }
        }
    }
}
