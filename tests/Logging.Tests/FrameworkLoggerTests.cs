/*
 * Exercises the static FrameworkLogger through its registry settings. Each test writes Enabled and
 * MaxMBFileSize under its own HKLM subkey with SetKey, then registers a log with AddLog, passing
 * that subkey. It then calls Log and inspects the file on disk. The checks cover the timestamped,
 * tab-separated line layout, Base64 output, the disabled switch, size-based rollover to an "_old"
 * file, and bad input that must not throw. Dispose removes both the temporary folder and the
 * shared registry subtree.
 */
using System;
using System.IO;
using System.Text;
using Microsoft.Win32;
using Xunit;
using FrameworkLogger = Framework.Logger.Logger;

namespace Logging.Tests
{
    /// <summary>
    /// Framework.Logger reads Enabled and MaxMBFileSize from a key under HKLM (under Mono, Mono's own registry);
    /// each test makes its own key and removes it afterwards.
    /// </summary>
    public class FrameworkLoggerTests : IDisposable
    {
        private readonly TempDir _dir = new TempDir();
        /// <summary>
        /// A GUID in "N" form gives every test instance its own subkey, so values left by one test
        /// are never read by another.
        /// </summary>
        private readonly string _key = @"SOFTWARE\VelledexTests\" + Guid.NewGuid().ToString("N");

        public void Dispose()
        {
            // Deletes the whole shared parent, not just _key, so the extra "on" key made in the
            // rollover test goes too. Passing false means no exception when the tree is already
            // gone.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\VelledexTests", false);
            _dir.Dispose();
        }

        private void SetKey(int enabled, int maxMb)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(_key))
            {
                key.SetValue("Enabled", enabled, RegistryValueKind.DWord);
                key.SetValue("MaxMBFileSize", maxMb, RegistryValueKind.DWord);
            }
        }

        [Fact]
        public void LogAppendsTimestampedLinesToTheFileNamedInItsSettings()
        {
            SetKey(1, 5);
            var path = _dir.File("cif.log");
            var id = FrameworkLogger.AddLog(path, false, 5, true, _key);

            // The explicit DateTime fixes the timestamp, which the expected line shows as
            // MM/dd/yyyy HH:mm:ss:fff. The CR LF inside the format is removed from the written
            // line ("PT-101answered"), so one entry always stays on one line.
            FrameworkLogger.Log(id, new DateTime(2024, 3, 7, 9, 5, 2, 45), "device {0}\r\nanswered {1}", "PT-101", 42);
            // This overload takes no timestamp, so only the tail of the line is checked.
            FrameworkLogger.Log(id, "second {0}", "line");

            var lines = File.ReadAllLines(path);
            Assert.Equal(2, lines.Length);
            Assert.Matches(@"^03/07/2024 09:05:02:045\ttid=\d+\tdevice PT-101answered 42$", lines[0]);
            Assert.EndsWith("\tsecond line", lines[1]);
        }

        [Fact]
        public void Base64ModeWritesEachLineEncoded()
        {
            SetKey(1, 5);
            var path = _dir.File("cif64.log");
            var id = FrameworkLogger.AddLog(path, true, 5, true, _key);

            FrameworkLogger.Log(id, new DateTime(2024, 12, 31, 23, 59, 59, 999), "secret {0}", 1);

            // Trim drops the line terminator before Base64 decoding; the decoded text has the same
            // layout as a plain line.
            var decoded = Encoding.UTF8.GetString(Convert.FromBase64String(File.ReadAllText(path).Trim()));
            Assert.Matches(@"^12/31/2024 23:59:59:999\ttid=\d+\tsecret 1$", decoded);
        }

        [Fact]
        public void RegistryDisablesLoggingAndSetsTheRolloverSize()
        {
            // Enabled is 0, so Log writes nothing and the file is not even created.
            SetKey(0, 1);
            var path = _dir.File("roll.log");
            var id = FrameworkLogger.AddLog(path, false, 40, true, _key);
            FrameworkLogger.Log(id, "dropped");
            Assert.False(File.Exists(path));

            // This key gets only MaxMBFileSize, with no Enabled value, and the log below still
            // writes.
            var enabledKey = _key + "on";
            using (var key = Registry.LocalMachine.CreateSubKey(enabledKey))
            {
                key.SetValue("MaxMBFileSize", 1, RegistryValueKind.DWord);
            }
            // Pre-fills the file 10 bytes past 1 MiB, just over the registry limit of 1 MB. The 40
            // passed to AddLog does not apply here. The next Log moves the full file to path +
            // "_old" and starts a fresh one holding only the new line.
            File.WriteAllBytes(path, new byte[(1 << 20) + 10]);
            var rolling = FrameworkLogger.AddLog(path, false, 40, true, enabledKey);
            FrameworkLogger.Log(rolling, "fresh file");

            Assert.Equal((1 << 20) + 10, new FileInfo(path + "_old").Length);
            Assert.EndsWith("\tfresh file", Assert.Single(File.ReadAllLines(path)));
        }

        [Fact]
        public void UnknownLogIdsAndBadFormatsAreSwallowed()
        {
            // No AddLog call returns int.MaxValue here, so this id is unknown; the call must
            // return without throwing.
            FrameworkLogger.Log(int.MaxValue, "nobody {0}", 1);
            var path = _dir.File("bad.log");
            SetKey(1, 5);
            var id = FrameworkLogger.AddLog(path, false, 5, true, _key);
            // "{1}" with a single argument makes the formatting fail. Log swallows that failure
            // and writes nothing, so the file never appears.
            FrameworkLogger.Log(id, "missing {1}", 1);
            Assert.False(File.Exists(path));
        }
    }
}
