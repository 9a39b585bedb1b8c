/*
 * Saves the same file name twice through the Begin/End pairs of init, write and finish. The test
 * expects the second, shorter text to replace the first one fully rather than leave its tail
 * behind.
 */
using System;
using System.IO;
using System.Text;
using Velledex.CCS.UipHosting.UipRenderer.FdiClientServices;
using Xunit;

namespace UipHosting.Tests
{
    /// <summary>055's service that writes a file a UIP hands over, kept in a folder of the test's own.</summary>
    public class OpenDefaultApplicationTests
    {
        private class FolderFiles : UipOpenDefaultApplicationService
        {
            /// <summary>
            /// Each instance makes its own folder under the temp path, named by a new GUID without
            /// hyphens, so test runs do not share files.
            /// </summary>
            internal readonly string Folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

            protected override string GetFilePath(string suggestedFileName) => Path.Combine(Folder, suggestedFileName);
        }

        [Fact]
        public void A_file_saved_again_holds_only_the_new_bytes()
        {
            var files = new FolderFiles();
            foreach (var text in new[] { "Level 12.50 m, span 20.00 m", "Level 4 m" })
            {
                // The handle from init is passed on to write and finish, and each save runs the
                // three steps in that order.
                var handle = files.EndInitOpenDefaultApplication(files.BeginInitOpenDefaultApplication("report.txt", null, null));
                files.EndWriteOpenDefaultApplication(files.BeginWriteOpenDefaultApplication(handle, Encoding.ASCII.GetBytes(text), null, null));
                files.EndFinishOpenDefaultApplication(files.BeginFinishOpenDefaultApplication(handle, false, null, null));
            }

            Assert.Equal("Level 4 m", File.ReadAllText(Path.Combine(files.Folder, "report.txt")));
            Directory.Delete(files.Folder, true);
        }
    }
}
