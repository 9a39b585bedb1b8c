/*
 * Contract for timing work: Start, AddMark messages, then StopAndTrace.
 */
namespace Velledex.UIPHosting
{
    public interface IPerformanceRecorder
    {
        void AddMark(string message);

        void Start();

        void StopAndTrace();
    }
}
