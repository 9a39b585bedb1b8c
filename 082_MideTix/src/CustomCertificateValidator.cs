/*
 * Checks peer certificates for OPC UA sessions by choosing between two validators. A certificate
 * whose subject and thumbprint match a server certificate found in a local trusted-certificate
 * folder goes through the inherited InternalValidate chain check. Any other certificate goes to an
 * external validator created from a factory, and its status is translated to an OPC UA code.
 * Accepted certificates are cached by thumbprint. Failures with one of ten listed status codes are
 * offered to the certificate-validation event handlers, which may accept them. Other codes, and
 * certificates the handlers decline, cause the certificate to be saved and end in
 * BadSecurityChecksFailed.
 */
using System;
using Opc.Ua;
using Opc.Ua.Configuration;
using Velledex.Modbus.CertificateValidator;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Concurrent;
using System.IO;
using Opc.Ua.Bindings;
using System.Linq;

namespace MideTix
{
    public class CustomCertificateValidator : CertificateValidator
    {
        /// <summary>
        /// When this is null or empty, the external validator is called without an address.
        /// </summary>
        public string Address { get; set; }
        /// <summary>
        /// Passed to every external validation call; it defaults to session creation.
        /// </summary>
        public OperationType OperationType { get; set; } = OperationType.CreateSession;

        private readonly ApplicationConfiguration _Configuration;
        /// <summary>
        /// Obtained once per instance from the factory and handed back to it only in the finalizer.
        /// </summary>
        private ICertificateValidator _CertificateValidator;

        /// <param name="configuration">The configuration.</param>
        public CustomCertificateValidator(ApplicationConfiguration configuration)
        {
            _Configuration = configuration;
            _CertificateValidator = CertificateValidatorFactory.Create();
        }

        /// <summary>
        /// Runs at garbage collection, so the external validator stays registered as long as this
        /// object is reachable.
        /// </summary>
        ~CustomCertificateValidator()
        {
            CertificateValidatorFactory.Delete(_CertificateValidator);
        }

        /// <inheritdoc/>
        public override void Validate(X509Certificate2Collection chain)
        {
            // Only the first element, the peer's own certificate, is compared and cached. An empty
            // chain throws an index exception, which the catch below does not handle.
            var certificate = chain[0];
            try
            {
                lock (m_lock)
                {
                    // Read from disk on every call, while m_lock is held.
                    X509Certificate2 serverCertificate = GetServerCertificate();

                    if (serverCertificate != null && serverCertificate.Subject == certificate.Subject && serverCertificate.Thumbprint == certificate.Thumbprint)
                    {
                        // Blocks on the inherited asynchronous check so the whole decision stays
                        // inside the lock.
                        InternalValidate(chain).GetAwaiter().GetResult();
                    }
                    else
                    {
                        var validationStatusCode = string.IsNullOrEmpty(Address) ? _CertificateValidator.ValidateCertificate(certificate, OperationType)
                                                                                 : _CertificateValidator.ValidateCertificate(certificate, OperationType, Address);
                        if (validationStatusCode != Velledex.Modbus.CertificateValidator.ValidatorStatusCodes.Good)
                        {
                            // For example, BadCertificateRevoked maps to the same OPC UA code,
                            // which falls into the default branch below and is rejected at once.
                            // BadCertificateUntrusted, by contrast, reaches the event handlers.
                            throw new ServiceResultException(new ServiceResult(ToOPCStatusCode(validationStatusCode)));
                        }
                    }

                    // A copy built from the raw bytes is stored under the thumbprint and replaces
                    // any earlier entry for the same certificate.
                    m_validatedCertificates[certificate.Thumbprint] = new X509Certificate2(certificate.RawData);
                }
            }
            catch (ServiceResultException sre)
            {
                // The listed codes fall through to the event handlers below. Any other code skips
                // them and is rethrown immediately.
                switch (sre.StatusCode)
                {
                    case StatusCodes.BadCertificateUntrusted:
                    case StatusCodes.BadCertificateTimeInvalid:
                    case StatusCodes.BadCertificateIssuerTimeInvalid:
                    case StatusCodes.BadCertificateHostNameInvalid:
                    case StatusCodes.BadCertificateIssuerRevocationUnknown:
                    case StatusCodes.BadCertificateRevocationUnknown:
                    case StatusCodes.BadCertificateChainIncomplete:
                    case StatusCodes.BadCertificateUseNotAllowed:
                    case StatusCodes.BadCertificateIssuerUseNotAllowed:
                    case StatusCodes.BadCertificatePolicyCheckFailed:
                        {
                            Utils.Trace("Certificate Vaildation failed for '{0}'. Reason={1}", certificate.Subject, (StatusCode)sre.StatusCode);
                            break;
                        }

                    default:
                        {
                            Utils.Trace(1, "Certificate '{0}' rejected. Reason={1}", certificate.Subject, (StatusCode)sre.StatusCode);
                            SaveCertificate(certificate);
                            throw new ServiceResultException(sre, StatusCodes.BadSecurityChecksFailed);
                        }
                }

                bool accepted = false;
                // Handlers run under the callback lock rather than m_lock, and their Accept flag
                // alone decides whether the certificate is accepted.
                lock (m_callbackLock)
                {
                    var eventArgs = new CertificateValidationEventArgs(new ServiceResult(sre), certificate);
                    OnCertificateValidation(this, eventArgs);
                    accepted = eventArgs.Accept;
                }

                if (!accepted)
                {
                    Utils.Trace(1, "Certificate '{0}' rejected. Reason={1}", certificate.Subject, (StatusCode)sre.StatusCode);
                    SaveCertificate(certificate);
                    throw new ServiceResultException(sre, StatusCodes.BadSecurityChecksFailed);
                }

                // m_lock is taken again because this cache write happens outside the first locked
                // block.
                lock (m_lock)
                {
                    Utils.Trace("Validation error suppressed for '{0}'.", certificate.Subject);
                    m_validatedCertificates[certificate.Thumbprint] = new X509Certificate2(certificate.RawData);
                }
            }
        }

        private X509Certificate2 GetServerCertificate()
        {
            // Windows-style separators are appended to the common application data folder. If the
            // folder is missing, the method returns null, so every certificate goes to the
            // external validator.
            string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Velledex\\Modbus FDI Comm Server\\CertificateStores\\TrustedCertificates\\certs";
            if (Directory.Exists(path))
            {
                foreach (var cert in Directory.GetFiles(path).ToList())
                {
                    try
                    {
                        var storeCert = new X509Certificate2(cert);
                        // The first comma-separated part of the subject, minus its first three
                        // characters, is compared. For example, "CN=Abc, O=Def" gives "Abc". A
                        // part shorter than three characters throws, and the catch skips that
                        // file.
                        if (storeCert.Subject.Split(',')[0].Remove(0, 3) == "ModbusCommServer")
                        {
                            return storeCert;
                        }
                    }
                    catch (Exception)
                    {
                        // An unreadable file is skipped, so a later file can still match.
                        continue;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Any status not listed here becomes the generic Bad code, which the caller's default
        /// branch rejects immediately without consulting the handlers.
        /// </summary>
        private uint ToOPCStatusCode(Velledex.Modbus.CertificateValidator.ValidatorStatusCodes statusCode)
        {
            switch (statusCode)
            {
                case Velledex.Modbus.CertificateValidator.ValidatorStatusCodes.Good:
                    return StatusCodes.Good;
                case Velledex.Modbus.CertificateValidator.ValidatorStatusCodes.BadCertificateInvalid:
                    return StatusCodes.BadSecurityChecksFailed;
                case Velledex.Modbus.CertificateValidator.ValidatorStatusCodes.BadCertificateUntrusted:
                    return StatusCodes.BadCertificateUntrusted;
                case Velledex.Modbus.CertificateValidator.ValidatorStatusCodes.BadCertificateRevoked:
                    return StatusCodes.BadCertificateRevoked;
                case Velledex.Modbus.CertificateValidator.ValidatorStatusCodes.BadCertificateTimeInvalid:
                    return StatusCodes.BadCertificateTimeInvalid;
                case Velledex.Modbus.CertificateValidator.ValidatorStatusCodes.BadCertificateHostNameInvalid:
                    return StatusCodes.BadCertificateHostNameInvalid;
                default:
                    return StatusCodes.Bad;
            }
        }
    }
}
