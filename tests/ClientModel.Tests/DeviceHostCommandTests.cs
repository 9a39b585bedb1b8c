using System.IO;
using DeviceHost;
using Xunit;

namespace ClientModel.Tests
{
    /// <summary>DeviceHost's command-line jobs (HostCommands, as Program runs them) on PT-301 of the stack.</summary>
    [Collection("Device stack")]
    public class DeviceHostCommandTests : IClassFixture<DeviceStackFixture>
    {
        private readonly DeviceStackFixture _stack;

        public DeviceHostCommandTests(DeviceStackFixture stack)
        {
            _stack = stack;
        }

        private (int Code, string Output) Run(string input, params string[] command)
        {
            var output = new StringWriter();
            var code = new HostCommands(_stack.Stack, new StringReader(input), output).Run(command);
            return (code, output.ToString());
        }

        [Fact]
        public void List_PrintsTheDevicesParametersAndMethods()
        {
            var (code, output) = Run("", "list", "PT-301");

            Assert.True(code == 0, output);
            Assert.Contains("parameter pressure", output);
            Assert.Contains("parameter message", output);
            Assert.Contains("method write_message_method", output);
        }

        [Fact]
        public void Read_PrintsTheValueFromTheDevice()
        {
            var (code, output) = Run("", "read", "PT-301", "pressure");

            Assert.True(code == 0, output);
            Assert.StartsWith("pressure = ", output);
            Assert.InRange(double.Parse(output.Substring("pressure = ".Length).Trim(), System.Globalization.CultureInfo.InvariantCulture), 45.0, 55.0);
        }

        [Fact]
        public void Write_CommitsTheValueAndPrintsItReadBack()
        {
            var (code, output) = Run("", "write", "PT-301", "descriptor", "BY THE COMMAND");

            Assert.True(code == 0, output);
            Assert.Equal("descriptor = BY THE COMMAND", output.Trim());
        }

        [Fact]
        public void Method_AnswersItsPromptsFromTheInput_WritesTheTypedMessageToTheDevice()
        {
            // Enter for the acknowledgement, then the new message the method sets and sends to the device
            var (code, output) = Run("\nTYPED AT THE PROMPT\n", "method", "PT-301", "write_message_method");

            Assert.True(code == 0, output);
            Assert.Contains("The device's message is: ", output);
            Assert.Contains("Enter the new message", output);
            Assert.EndsWith("write_message_method: completed", output.Trim());
            var (readCode, read) = Run("", "read", "PT-301", "message");
            Assert.True(readCode == 0, read);
            Assert.Equal("message = TYPED AT THE PROMPT", read.Trim());
        }

        [Fact]
        public void Scan_ScansTheDevice()
        {
            var (code, output) = Run("", "scan", "PT-301");

            Assert.True(code == 0, output);
            Assert.Contains("scan: ScanDevice succeeded", output);
        }
    }
}
