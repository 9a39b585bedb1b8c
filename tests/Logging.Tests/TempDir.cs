/*
 * Creates a uniquely named folder under the system temp path and deletes it recursively on
 * Dispose; File only combines paths and creates nothing.
 */
using System;
using System.IO;

namespace Logging.Tests
{
    /// <summary>A fresh temporary folder, removed with everything in it on Dispose.</summary>
    internal sealed class TempDir : IDisposable
    {
        public TempDir()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "logging-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path);
        }

        public string Path { get; }

        public string File(string name) => System.IO.Path.Combine(Path, name);

        public void Dispose()
        {
            // An IOException, for example from a file still open, is ignored, so the folder may be
            // left behind rather than failing the test.
            try { Directory.Delete(Path, true); } catch (IOException) { }
        }
    }
}
