/*
 * Implements ICertificateValidator without any checks: both ValidateCertificate overloads return
 * Good without reading the certificate, operation type or address, and disposal follows the
 * Dispose(bool) pattern with nothing to release.
 */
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
            // Returns Good even for a null certificate, since no argument is examined.
            return ValidatorStatusCodes.Good;
        }

        /// <summary>
        /// ValidateCertificate
        /// </summary>
        public ValidatorStatusCodes ValidateCertificate(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate, OperationType operationType, string address)
        {
            // The address argument is accepted but never compared with the certificate.
            return ValidatorStatusCodes.Good;
        }

        #endregion ICertificateValidator Members

        #region IDisposable Members

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Passes true to mark an explicit call; derived classes can override the virtual
            // overload to add their own cleanup.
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
