namespace Velledex.CCS.Common.Data.ScanDeviceProgress
{
    /// <summary>
    /// A class to hold the current progress status of the background scan / reconciliation process
    /// </summary>
    public class ScanDeviceProgress
    {   
        /// <summary>
        /// Both counts start at zero and IsInProgress starts false.
        /// </summary>
        public ScanDeviceProgress() { }

        /// <summary>
        /// Nothing ties the counts together, so scanned may exceed scannable and either may be
        /// negative. A percentage must guard a zero scannable count. For example, 40 scanned of 160
        /// scannable is 25 percent.
        /// </summary>
        public ScanDeviceProgress(int scannableParametersCount, int scannedParametersCount, bool isInProgress)
        {
            ScannableParametersCount = scannableParametersCount;
            ScannedParametersCount = scannedParametersCount;
            IsInProgress = isInProgress;
        }

        private int scannableParametersCount;
        /// <summary>
        /// The total number of parameters that are scannable
        /// </summary>
        public int ScannableParametersCount
        {
            get { return scannableParametersCount; }
            set { scannableParametersCount = value; }
        }

        private int scannedParametersCount;
        /// <summary>
        /// The total number of parameters that are scanned
        /// </summary>
        public int ScannedParametersCount
        {
            get { return scannedParametersCount; }
            set { scannedParametersCount = value; }
        }

        /// <summary>
        /// The process is not running until set otherwise.
        /// </summary>
        private bool isInProgress = false;
        /// <summary>
        /// If the process is still in progress
        /// </summary>
        public bool IsInProgress
        {
            get { return isInProgress; }
            set { isInProgress = value; }
        }
    }
}
