// Stand-in for Fdi.Dtm.Ui.Context (FDI host libraries): the context a UIP is started in.
namespace Fdi.Dtm.Ui
{
    public enum Context
    {
        None,
        Online,
        Offline,
        Specific,
    }
}
