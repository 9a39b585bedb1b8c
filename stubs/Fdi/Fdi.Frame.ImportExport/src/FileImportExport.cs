// Stand-in for Fdi.Frame.ImportExport.IFileImport and IFileExport (FDI host libraries): the frame
// services through which a UIP imports and exports files. The project's code only passes them on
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
