/*
 * Bundles an overall Status with the per-parameter source values from a scan. Both are read-only
 * after construction, and the results sequence is stored as passed in, without being enumerated or
 * copied.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Fdi.Core
{
    public class ScanDeviceSourceValueResult
    {
        private readonly Status m_status;
        private readonly IEnumerable<ScanParamSourceValueResult> m_results;

        public Status Status { get { return m_status; } }
        public IEnumerable<ScanParamSourceValueResult> Results { get { return m_results; } }

        public ScanDeviceSourceValueResult(Status status, IEnumerable<ScanParamSourceValueResult> results)
        {
            m_status = status;
            m_results = results;
        }
    }
}
