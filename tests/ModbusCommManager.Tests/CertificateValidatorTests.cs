using Velledex.Modbus.CertificateValidator;
using Xunit;

namespace ModbusCommManager.Tests
{
    public class CertificateValidatorTests
    {
        /// <summary>
        /// The validator 082's CustomCertificateValidator asks for every client that is not the
        /// server itself; this copy accepts every certificate.
        /// </summary>
        [Fact]
        public void FactoryGivesValidatorThatAcceptsClients()
        {
            ICertificateValidator validator = CertificateValidatorFactory.Create();

            Assert.IsType<VelledexCertificateValidator>(validator);
            Assert.Equal(ValidatorStatusCodes.Good, validator.ValidateCertificate(null, OperationType.Device, "1"));
            Assert.Equal(ValidatorStatusCodes.Good, validator.ValidateCertificate(null, OperationType.Application));
            CertificateValidatorFactory.Delete(validator);
        }
    }
}
