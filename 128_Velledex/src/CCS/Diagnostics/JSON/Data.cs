/*
 * Holds one event's data section for JSON output: start and end times as strings, plus a nested
 * Details object.
 */
using System;

namespace Velledex.CCS.Diagnostics.JSON
{
    public class Data
    {
        private String _startTime;
        private String _endTime;
        private Details _details;

        /// <summary>
        /// Creating Details here means a new Data never starts with a null Details, so callers can
        /// fill Details.Type and Details.Data directly; the setter can still replace it with null.
        /// </summary>
        public Data()
        {
            Details = new Details();
        }

        public String StartTime
        {
            get
            {
                return _startTime;
            }
            set
            {
                _startTime = value;
            }
        }

        public String EndTime
        {
            get
            {
                return _endTime;
            }
            set
            {
                _endTime = value;
            }
        }

        public Details Details
        {
            get
            {
                return _details;
            }
            set
            {
                _details = value;
            }
        }
    }
}
