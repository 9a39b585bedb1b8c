/*
 * Tests for the status serializer obtained from StatusBootstrapper. A nested status tree survives
 * writing to XML text and reading back. Malformed XML raises a distinct exception for each fault,
 * and data with no registered serializer cannot be written. Status equality depends on the order
 * of the inner statuses. Every test bootstraps its own serializer without a container.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.Bootstrapping;
using Velledex.CCS.Common.Status.StatusCodes;
using Xunit;

namespace Common.Tests
{
    public class StatusSerializerTests
    {
        /// <summary>
        /// CreateWithoutContainer runs before StatusSerializer is read; the tests use only that
        /// property.
        /// </summary>
        private static StatusBootstrapper Bootstrap()
        {
            var bootstrapper = new StatusBootstrapper();
            bootstrapper.CreateWithoutContainer();
            return bootstrapper;
        }

        [Fact]
        public void StatusTreeFromAStatusExceptionRoundTripsThroughXml()
        {
            var leaf = new Status(ConfigurationStatusCode.InvalidValue, StatusType.Configuration, true);
            // A three-level tree: EddWrapperError data at the root, a communication leaf, and a
            // status with null data that wraps the configuration leaf, so both null data and
            // single-child wrapping are serialized.
            var tree = new Status(new EddWrapperError(-17, EddWrapperErrorType.EddEngine), StatusType.EddWrapper,
                new List<Status>
                {
                    new Status(CommunicationManagerStatus.HsiNotFound, StatusType.Communication, false),
                    new Status(null, StatusType.Unknown, leaf, true)
                }, false);
            // The StatusException is the inner exception of another exception, so
            // FindStatusException has to look below the outer one.
            var thrown = new InvalidOperationException("outer", new StatusException(tree, "failed"));

            var found = StatusException.FindStatusException(thrown);
            var serializer = Bootstrap().StatusSerializer;
            // Written to a string and parsed again, so the round trip goes through XML text rather
            // than just an XElement object.
            var text = serializer.Serialize(found.Status).ToString();
            var readBack = serializer.Deserialize(XElement.Parse(text));

            // The whole tree compares equal, and the root data is rebuilt as an EddWrapperError
            // with code -17 and kind EddEngine.
            Assert.Equal(tree, readBack);
            Assert.Equal(new EddWrapperError(-17, EddWrapperErrorType.EddEngine), readBack.StatusData);
            var direct = new StatusException(tree);
            // When the argument is itself a StatusException, that same instance is returned.
            Assert.Same(direct, StatusException.FindStatusException(direct));
        }

        /// <summary>
        /// Each row is XML with the elements IsSuccessful, StatusType, StatusDataType, StatusData
        /// and InnerStatuses, plus the exact exception that reading it must raise. Enum data
        /// carries the enum's assembly-qualified type name in ErrorType and the member name in
        /// ErrorValue.
        /// </summary>
        public static IEnumerable<object[]> MalformedStatuses()
        {
            // No InnerStatuses element.
            yield return new object[] { "<Status><IsSuccessful>true</IsSuccessful><StatusType>Common</StatusType><StatusDataType /><StatusData /></Status>", typeof(InvalidOperationException) };
            // A status type the enum does not have.
            yield return new object[] { "<Status><IsSuccessful>true</IsSuccessful><StatusType>NoSuchType</StatusType><StatusDataType /><StatusData /><InnerStatuses /></Status>", typeof(ArgumentException) };
            // IsSuccessful that is no boolean.
            yield return new object[] { "<Status><IsSuccessful>perhaps</IsSuccessful><StatusType>Common</StatusType><StatusDataType /><StatusData /><InnerStatuses /></Status>", typeof(FormatException) };
            // Data of a type no status data serializer handles.
            yield return new object[] { "<Status><IsSuccessful>true</IsSuccessful><StatusType>Common</StatusType><StatusDataType>System.String</StatusDataType><StatusData>x</StatusData><InnerStatuses /></Status>", typeof(KeyNotFoundException) };
            // Enum data whose value the enum does not define.
            yield return new object[] { "<Status><IsSuccessful>true</IsSuccessful><StatusType>Common</StatusType><StatusDataType>" + typeof(CommonStatus).AssemblyQualifiedName + "</StatusDataType><StatusData><ErrorType>" + typeof(CommonStatus).AssemblyQualifiedName + "</ErrorType><ErrorValue>NoSuchCode</ErrorValue></StatusData><InnerStatuses /></Status>", typeof(ArgumentException) };
            // An EDD wrapper error whose code is no number.
            yield return new object[] { "<Status><IsSuccessful>false</IsSuccessful><StatusType>EddWrapper</StatusType><StatusDataType>" + typeof(EddWrapperError).AssemblyQualifiedName + "</StatusDataType><StatusData><ErrorType>" + typeof(EddWrapperError).AssemblyQualifiedName + "</ErrorType><ErrorValue><EddWrapperErrorCode>abc</EddWrapperErrorCode><EddWrapperErrorType><TypeName>" + typeof(EddWrapperErrorType).AssemblyQualifiedName + "</TypeName><TypeValue>System</TypeValue></EddWrapperErrorType></ErrorValue></StatusData><InnerStatuses /></Status>", typeof(FormatException) };
            // An EDD wrapper error whose kind is named by another enum type.
            yield return new object[] { "<Status><IsSuccessful>false</IsSuccessful><StatusType>EddWrapper</StatusType><StatusDataType>" + typeof(EddWrapperError).AssemblyQualifiedName + "</StatusDataType><StatusData><ErrorType>" + typeof(EddWrapperError).AssemblyQualifiedName + "</ErrorType><ErrorValue><EddWrapperErrorCode>1</EddWrapperErrorCode><EddWrapperErrorType><TypeName>" + typeof(StatusType).AssemblyQualifiedName + "</TypeName><TypeValue>Common</TypeValue></EddWrapperErrorType></ErrorValue></StatusData><InnerStatuses /></Status>", typeof(ArgumentException) };
        }

        [Theory]
        [MemberData(nameof(MalformedStatuses))]
        public void MalformedStatusXmlIsReportedByTheSerializer(string xml, Type expected)
        {
            var serializer = Bootstrap().StatusSerializer;

            // Record.Exception returns the exception instead of failing, so the type can be
            // checked exactly; a subclass such as ArgumentNullException would not pass where
            // ArgumentException is expected.
            var ex = Record.Exception(() => serializer.Deserialize(XElement.Parse(xml)));

            Assert.NotNull(ex);
            Assert.IsType(expected, ex);
        }

        [Fact]
        public void StatusDataWithoutASerializerCannotBeWritten()
        {
            var serializer = Bootstrap().StatusSerializer;

            // A plain string as status data has no registered serializer, so writing fails with
            // the same KeyNotFoundException that reading such data gives.
            Assert.Throws<KeyNotFoundException>(() => serializer.Serialize(new Status("text data", StatusType.Common, false)));
        }

        [Fact]
        public void InnerStatusOrderMattersForEquality()
        {
            var a = new Status(CommonStatus.Cancelled, StatusType.Common, false);
            var b = new Status(CommonStatus.ShuttingDown, StatusType.Common, false);

            // The same two inner statuses in swapped order are unequal, while two separately built
            // arrays in the same order are equal, so inner statuses are compared as ordered
            // sequences by content.
            Assert.NotEqual(new Status(null, StatusType.Common, new[] { a, b }, false), new Status(null, StatusType.Common, new[] { b, a }, false));
            Assert.Equal(new Status(null, StatusType.Common, new[] { a, b }, false), new Status(null, StatusType.Common, new[] { a, b }, false));
        }
    }
}
