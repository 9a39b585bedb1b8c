/*
 * Holds one diagnostic signal: its measurement point, the sample count passed in, and a sample
 * array that has a public setter so it can be replaced after construction.
 */
using Velledex.CdbServices.CdbHrdwInterfaces;
using Velledex.CdbServices.CdbHrdwInterfaces.HrdwInterfaces;
using static Velledex.CdbServices.CdbHrdwInterfaces.IDiagnostics;

namespace Velledex.CdbServices.CdbHrdwImplementation
{
    public sealed partial class CdbApiManager
    {
        public sealed partial class Diagnostics
        {
            public sealed partial class Signal : SyncConfirmation, ISignal
            {
                public ESignalMeasPt m_MeasPt { get; set; }

                public short m_NumSamples { get; set; }

                public SignalSample[] m_SignalSamples { get; set; }

                /// <summary>
                /// The sample array starts empty. numSamples is only stored here.
                /// </summary>
                public Signal(ESignalMeasPt measPt, short numSamples)
                {
                    this.m_MeasPt = measPt;
                    this.m_NumSamples = numSamples;
                    // An empty array rather than null, so callers can read Length or enumerate
                    // before any samples are assigned; m_NumSamples and the array's length can
                    // therefore differ.
                    this.m_SignalSamples = new SignalSample[0];
                }
            }
        }
    }
}
