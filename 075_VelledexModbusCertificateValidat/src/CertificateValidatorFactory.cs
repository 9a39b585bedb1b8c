/*
 * Hands out ICertificateValidator instances and releases them: Create builds a new
 * VelledexCertificateValidator on every call, and Delete disposes the validator it is given.
 */
namespace Velledex.Modbus.CertificateValidator
{
    /// <summary>
    /// CertificateValidatorFactory
    /// </summary>
    public static class CertificateValidatorFactory
    {
        /// <summary>
        /// Create
        /// </summary>
        public static ICertificateValidator Create()
        {
            return new VelledexCertificateValidator();
        }

        /// <summary>
        /// Delete
        /// </summary>
        public static void Delete(ICertificateValidator objectToDestroy)
        {
            // A null argument throws here, since nothing checks it first.
            objectToDestroy.Dispose();
        }
    }
}
