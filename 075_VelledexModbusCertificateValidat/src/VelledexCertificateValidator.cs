namespace Velledex.Modbus.CertificateValidator
{
    /// <summary>
    /// CertificateValidator
    /// </summary>
    public class VelledexCertificateValidator : Velledex.Modbus.CertificateValidator.ICertificateValidator
    {
        #region ICertificateValidator Members
        /// <summary>
        /// ValidateCertificate
        /// </summary>
        public ValidatorStatusCodes ValidateCertificate(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate, OperationType operationType)
        {
            // Only the validity period is judged here; trust in the issuer is the caller's trust list's.
            return System.DateTime.Now < certificate.NotBefore || System.DateTime.Now > certificate.NotAfter ? ValidatorStatusCodes.BadCertificateTimeInvalid : ValidatorStatusCodes.Good;
        }

        /// <summary>
        /// ValidateCertificate
        /// </summary>
        public ValidatorStatusCodes ValidateCertificate(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate, OperationType operationType, string address)
        {
            return ValidateCertificate(certificate, operationType);
        }

        #endregion ICertificateValidator Members

        #region IDisposable Members

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        protected virtual void Dispose(bool isDisposable)
        {
        }

        #endregion IDisposable Members
    }
}
