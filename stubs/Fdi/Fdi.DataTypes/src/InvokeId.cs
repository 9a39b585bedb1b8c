// Stand-in for Fdi.InvokeId (FDI host libraries): the handle of a UIP the frame opened for
// another UIP (BeginOpenDtmUi returns it, BeginCloseDtmUi takes it back). The host derives its
// own identity from it; the project's code reads no member of the base.
namespace Fdi
{
    public class InvokeId
    {
    }
}
