/*
 * Finds and runs the repository's built programs for the tests. RepositoryRoot walks up from the
 * test assembly's folder to the one holding the solution file. ProgramPath joins that root with a
 * part folder and the test build's configuration name, and Run starts the resulting executable
 * under mono in a given working folder and returns its exit code. NewTempFolder gives each test
 * its own empty folder, which the caller deletes.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Programs.Tests
{
    /// <summary>Starts a program of the repository with mono, as its users do.</summary>
    internal static class ProgramRunner
    {
        public static string RepositoryRoot
        {
            get
            {
                var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                // Climbs one parent at a time; reaching the file system root without finding the
                // solution file leaves dir null, and the getter then throws.
                while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Velledex.slnx")))
                {
                    dir = dir.Parent;
                }
                return dir?.FullName ?? throw new InvalidOperationException("Velledex.slnx not found above the test folder");
            }
        }

        /// <summary>Path of a part's program, built in the same configuration as the tests (bin/&lt;Configuration&gt;/net48).</summary>
        public static string ProgramPath(string partFolder, string exeName)
        {
            // The test assembly runs from bin/<Configuration>/net48, so the parent's name is the
            // configuration, e.g. Debug, and the program is looked up in the same configuration.
            string configuration = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.Name;
            return Path.Combine(RepositoryRoot, partFolder, "bin", configuration, "net48", exeName);
        }

        public static int Run(string exePath, string workingDirectory)
        {
            // The path is quoted so that a folder with spaces stays one argument to mono.
            var start = new ProcessStartInfo("mono", "\"" + exePath + "\"")
            {
                WorkingDirectory = workingDirectory,
                UseShellExecute = false,
            };
            // MONO_IOMAP set to all makes mono match file paths regardless of case and slash
            // direction.
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var process = Process.Start(start))
            {
                // Waits up to 60000 ms; a program still running then is killed so it cannot hang
                // the test run, and the test fails with a TimeoutException.
                if (!process.WaitForExit(60000))
                {
                    process.Kill();
                    throw new TimeoutException(exePath + " did not end within a minute");
                }
                return process.ExitCode;
            }
        }

        public static string NewTempFolder()
        {
            // The "N" format gives 32 hex digits without hyphens, so every call makes a distinct
            // folder.
            string path = Path.Combine(Path.GetTempPath(), "velledex-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
