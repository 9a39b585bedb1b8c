// Stand-in for Fdi.Frame.DefaultApplication.IOpenDefaultApplication (FDI host libraries): the frame
// service through which a UIP writes a file and has it opened with the default application. The
// project's code only passes the service on (053, 055); no member of it is called there.
namespace Fdi.Frame.DefaultApplication
{
    public interface IOpenDefaultApplication
    {
    }
}
