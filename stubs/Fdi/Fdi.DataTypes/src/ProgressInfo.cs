// Stand-in for Fdi.ProgressInfo (FDI host libraries): one progress report of a long-running UIP
// operation (close, a method): how far it is and an optional message.
namespace Fdi
{
    public class ProgressInfo
    {
        public ProgressInfo(int percentComplete)
        {
            PercentComplete = percentComplete;
        }

        public ProgressInfo(int percentComplete, string message)
        {
            PercentComplete = percentComplete;
            Message = message;
        }

        public int PercentComplete { get; }

        public string Message { get; }
    }
}
