using System.IO;
using DeviceHost;
using Xunit;

namespace ClientModel.Tests
{
    /// <summary>DeviceHost's command-line jobs (HostCommands, as Program runs them) on PT-301 and PT-101 of the stack.</summary>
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

        /// <summary>
        /// PT-101's parameters in its blocks' parameter sets, named block/parameter (the view's parameter set carries no
        /// block, which the FF channel needs): listed, read from the device and written to it, a value out of range refused.
        /// </summary>
        [Fact]
        public void FfBlockParameters_AreListedReadAndWrittenAsBlockSlashParameter()
        {
            var (code, output) = Run("", "list", "PT-101");
            Assert.True(code == 0, output);
            Assert.Contains("parameter resource_block_0/__manufac_id", output);

            Assert.Equal((0, "resource_block_0/__manufac_id = 4433"), Trimmed(Run("", "read", "PT-101", "resource_block_0/__manufac_id"))); // 0x1151

            Assert.Equal((0, "resource_block_0/__alert_key = 7"), Trimmed(Run("", "write", "PT-101", "resource_block_0/__alert_key", "7")));
            var refused = Run("", "write", "PT-101", "resource_block_0/__alert_key", "0");
            Assert.Equal(1, refused.Code);
            Assert.StartsWith("resource_block_0/__alert_key: failed", refused.Output);
            Assert.Equal((0, "resource_block_0/__alert_key = 7"), Trimmed(Run("", "read", "PT-101", "resource_block_0/__alert_key")));
            // an octet string in hex
            Assert.Matches("^analog_input_block_0/__tag_desc = ([0-9A-F]{2}){32}$", Run("", "read", "PT-101", "analog_input_block_0/__tag_desc").Output.Trim());
        }

        /// <summary>
        /// A wrong command line is refused with one line saying what and why, exit code 1: a device the client has no view
        /// of, a value that does not convert to the parameter's type, and a read whose quality is failing (PT-101's view
        /// parameter, which carries no block: the engine's default is not printed as the device's value).
        /// </summary>
        [Fact]
        public void Refusals_AreOneLineEach_WithExitCode1()
        {
            var unknown = Run("", "read", "PT-999", "tag");
            var unconverted = Run("", "write", "PT-301", "date", "2024-02-30");
            var failing = Run("", "read", "PT-101", "__manufac_id");

            Assert.Equal((1, "PT-999: refused, the client has no online view of it (not a device of the settings, or one without a Description)"), Trimmed(unknown));
            Assert.Equal(1, unconverted.Code);
            Assert.Matches("^date: refused, \"2024-02-30\" is no DateTime \\([^\r\n]+\\)$", unconverted.Output.Trim());
            Assert.Equal(1, failing.Code);
            Assert.Matches("^__manufac_id: failed \\(quality HostDefaultValue [^\r\n]+\\)$", failing.Output.Trim());
        }

        private static (int, string) Trimmed((int Code, string Output) run) => (run.Code, run.Output.Trim());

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
