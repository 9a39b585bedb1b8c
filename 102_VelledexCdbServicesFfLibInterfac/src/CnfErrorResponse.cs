namespace Velledex.CdbServices.FfLib.Interfaces
{
    /// <summary>
    /// FMS error a device confirmed a request with.
    /// </summary>
    public class CnfErrorResponse
    {
        public byte ErrorClass { get; set; }

        public byte ErrorCode { get; set; }

        public string ErrClassErrCodeString { get; set; }

        public bool HaveAdditionalCode { get; set; }

        public ushort AdditionalCode { get; set; }
    }
}
