/*
 * Parses a variable type and value text from the command line, builds the status and data
 * serialization services through their bootstrappers without a container, then writes a nested
 * status and the parsed value to XML and reads both back. Bad arguments end the run with exit code
 * 1 before any service is built.
 */
using System;
using System.Xml.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.Serialization.Bootstrapping;
using Velledex.CCS.Common.DotNet.Implementation;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.Bootstrapping;
using Velledex.CCS.Common.Status.StatusCodes;

namespace CommonBootstrap
{
    /// <summary>
    /// The host's part for the common layer: it creates the status and data serialization services with their
    /// bootstrappers, writes a status tree and a parsed value to XML and reads both back.
    /// Usage: CommonBootstrap [variable type, e.g. Float] [value text, e.g. 2.5]
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // With no arguments the run parses this text as an UnsignedInteger.
            var text = args.Length > 1 ? args[1] : "0x1F";
            VariableTypeEnum type;
            object value;
            try
            {
                type = args.Length > 0 ? (VariableTypeEnum)Enum.Parse(typeof(VariableTypeEnum), args[0]) : VariableTypeEnum.UnsignedInteger;
                value = new VariableTypeConverter().Parse(type, 4, text);
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is OverflowException || e is InvalidOperationException || e is StatusException)
            {
                // The message repeats the given arguments and the reason they were refused.
                Console.Error.WriteLine("CommonBootstrap: " + string.Join(" ", args) + " refused (" + e.Message + "); usage: CommonBootstrap [variable type, e.g. Float] [value text, e.g. 2.5]");
                return 1;
            }

            var statusBootstrapper = new StatusBootstrapper();
            // The bootstrappers must be created before their StatusSerializer and
            // DataSerializationService are used below.
            statusBootstrapper.CreateWithoutContainer();
            var serializationBootstrapper = new SerializationBootstrapper();
            serializationBootstrapper.CreateWithoutContainer(new DotNetWrapper());

            // An EddWrapper status that holds a Communication status inside it, so the round trip
            // covers the nested status as well.
            var status = new Status(new EddWrapperError(12, EddWrapperErrorType.EddEngine), StatusType.EddWrapper,
                new Status(CommunicationManagerStatus.HsiNotFound, StatusType.Communication, false), false);
            var xStatus = statusBootstrapper.StatusSerializer.Serialize(status);
            Console.WriteLine(xStatus);
            // The XML is reparsed from its text, so the check covers the written text and not just
            // the XElement.
            Console.WriteLine("Status read back equal: {0}", statusBootstrapper.StatusSerializer.Deserialize(XElement.Parse(xStatus.ToString())).Equals(status));

            var xValue = serializationBootstrapper.DataSerializationService.Serialize(value);
            Console.WriteLine(xValue);
            var readBack = serializationBootstrapper.DataSerializationService.Deserialize(XElement.Parse(xValue.ToString()));
            Console.WriteLine("Value read back: {0} ({1}), equal: {2}", readBack, readBack.GetType().Name, readBack.Equals(value));
            // The exit code is 0 only when the value read back equals the parsed value.
            return readBack.Equals(value) ? 0 : 1;
        }
    }
}
