using System.IO;
using System.IO.Compression;
using NLog.Targets;

namespace Velledex.Orthrus.Logger.LogHelpers
{
    /// <summary>
    /// Compresses an archived log file into a .zip holding one entry named after the log file,
    /// using System.IO.Compression, which Mono provides on the device as well.
    /// </summary>
    public class MonoZipArchiveFileCompressor : IFileCompressor
    {
        public void CompressFile(string fileName, string archiveFileName)
        {
            using (var archiveStream = new FileStream(archiveFileName, FileMode.Create))
            using (var archive = new ZipArchive(archiveStream, ZipArchiveMode.Create))
            using (var source = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var entryStream = archive.CreateEntry(Path.GetFileName(fileName)).Open())
            {
                source.CopyTo(entryStream);
            }
        }
    }
}
