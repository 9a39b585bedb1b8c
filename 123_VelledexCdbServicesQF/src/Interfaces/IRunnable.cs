/*
 * Contract for a unit a thread runs: ordering through Schedule and Yield, one step per Execute,
 * priority, run level, and binding.
 */
namespace Velledex.CdbServices.QF.Interfaces
{
    public interface IRunnable
    {
        void Schedule(OOO.Object order);
        void Yield(OOO.Object order);
        void Execute();
        void DisposeEventList(LinkList.Circ.Single.List<Event.Object> events);

        byte Priority { get; }
        byte RunLevel { get; }

        void Bind(IThread_IRunnable thread);
        void Unbind();
        void StartBehavior();
        void EndBehavior();
    }
}
