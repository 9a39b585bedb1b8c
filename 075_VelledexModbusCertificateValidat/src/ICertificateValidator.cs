/*
 * Defines how an X509Certificate2 is checked: a validator receives the certificate with an
 * OperationType and, in one overload, an address string, and answers with a ValidatorStatusCodes
 * value; validators are IDisposable, so callers release them when finished.
 */
using System;
using System.Security.Cryptography.X509Certificates;

namespace Velledex.Modbus.CertificateValidator
{
    /// <summary>
    /// ValidatorStatusCodes
    /// </summary>
    public enum ValidatorStatusCodes
    {
        /// <summary>
        /// Values are set explicitly, so each code keeps its number if members are reordered; Good
        /// is the zero value, so a default ValidatorStatusCodes reads as Good.
        /// </summary>
        Good = 0,
        Bad = 1,
        BadCertificateInvalid = 2,
        BadCertificateUntrusted = 3,
        BadCertificateIssuerRevocationUnknown = 4,
        BadCertificateChainIncomplete = 5,
        BadCertificateIssuerTimeInvalid = 6,
        BadUserAccessDenied = 7,
        BadCertificateRevoked = 8,
        BadCertificateTimeInvalid = 9,
        BadCertificateHostNameInvalid = 10,
    }

    /// <summary>
    /// OperationType
    /// </summary>
    public enum OperationType
    {
        /// <summary>
        /// Device is the zero value, so an uninitialized OperationType reads as Device; explicit
        /// numbers keep each value fixed.
        /// </summary>
        Device = 0,
        Application = 1,
        Others = 2,
        CreateSession = 3,
        Read = 4,
        Write = 5,
        Connect = 6,
    }

    /// <summary>
    /// ICertificateValidator
    /// </summary>
    public interface ICertificateValidator : System.IDisposable
    {
        /// <summary>
        /// ValidateCertificate
        /// </summary>
        ValidatorStatusCodes ValidateCertificate(X509Certificate2 certificate, OperationType operationType);

        /// <summary>
        /// ValidateCertificate
        /// </summary>
        ValidatorStatusCodes ValidateCertificate(X509Certificate2 certificate, OperationType operationType, string address);
    }
}
