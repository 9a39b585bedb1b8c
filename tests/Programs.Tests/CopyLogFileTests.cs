/*
 * Runs the built copy program under mono against a temporary working folder and a temporary
 * install folder. The constructor records the install folder as the InstallLocation value of an
 * uninstall key under LocalMachine. The first test puts a fresh log in the working folder and an
 * older copy in the target Logs folder, then expects exit code 0, the target replaced and the
 * source gone. The second test expects the program to create the Logs folder and leave it empty
 * when there is no source log. Dispose removes the key and both folders after each test, because
 * xUnit makes a new instance per test.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace Programs.Tests
{
    /// <summary>004 CopyLogFile (AppProgram.Main): moves the configurator's log into the install folder's Logs.</summary>
    public class CopyLogFileTests : IDisposable
    {
        /// <summary>
        /// The tests point the program at the temporary install folder through this key's
        /// InstallLocation value.
        /// </summary>
        private const string UninstallKey = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{5C8F6FC6-D5A2-4E2D-83F3-363CDE900401}";
        private const string LogName = "AMS Device Configurator.log";

        private readonly string _workFolder = ProgramRunner.NewTempFolder();
        private readonly string _installFolder = ProgramRunner.NewTempFolder();

        public CopyLogFileTests()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(UninstallKey))
            {
                key.SetValue("InstallLocation", _installFolder);
            }
        }

        /// <summary>
        /// The folder the log is expected in, below the install folder; a test creates it only when
        /// it needs an older copy there.
        /// </summary>
        private string LogsFolder => Path.Combine(_installFolder, "Velledex", "AMS Device Configurator", "Logs");

        private int RunProgram() => ProgramRunner.Run(ProgramRunner.ProgramPath("004_CopyLogFile", "CopyLogFile.exe"), _workFolder);

        [Fact]
        public void MovesTheLogAndReplacesAnOlderCopy()
        {
            // Under Mono the Windows folder is "", so the source log is read from the working folder.
            File.WriteAllText(Path.Combine(_workFolder, LogName), "today's log");
            Directory.CreateDirectory(LogsFolder);
            File.WriteAllText(Path.Combine(LogsFolder, LogName), "older log");

            Assert.Equal(0, RunProgram());

            Assert.Equal("today's log", File.ReadAllText(Path.Combine(LogsFolder, LogName)));
            // The source is checked too, so the test proves a move and not a copy.
            Assert.False(File.Exists(Path.Combine(_workFolder, LogName)));
        }

        [Fact]
        public void WithoutASourceLogItCreatesTheTargetFolderAndEndsQuietly()
        {
            Assert.Equal(0, RunProgram());

            Assert.True(Directory.Exists(LogsFolder));
            Assert.Empty(Directory.GetFiles(LogsFolder));
        }

        public void Dispose()
        {
            // Passing false makes a missing key no error.
            Registry.LocalMachine.DeleteSubKeyTree(UninstallKey, false);
            Directory.Delete(_workFolder, true);
            Directory.Delete(_installFolder, true);
        }
    }
}
