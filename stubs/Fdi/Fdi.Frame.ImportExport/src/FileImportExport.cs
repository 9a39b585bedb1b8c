// Stand-in for Fdi.Frame.ImportExport.IFileImport and IFileExport (FDI host libraries): the frame
// services through which a UIP imports and exports files, and what starting an import returns (the
// handle of the file the user chose and its name). The project's code only passes the services on
// (053, 055); no member of them is called there.
namespace Fdi.Frame.ImportExport
{
    public interface IFileImport
    {
    }

    public interface IFileExport
    {
    }
}

namespace Fdi.Frame.ImportExport
{
    public class InitImportResponse
    {
        public InitImportResponse(uint fileHandle, string fileName)
        {
            FileHandle = fileHandle;
            FileName = fileName;
        }

        public uint FileHandle { get; }

        public string FileName { get; }
    }
}
