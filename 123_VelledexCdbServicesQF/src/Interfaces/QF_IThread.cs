/*
 * IThread lets a caller start and drive a thread; IThread_IRunnable is what a bound runnable calls
 * back into for scheduling, yielding, event-list disposal and completion.
 */
namespace Velledex.CdbServices.QF.Interfaces
{
    using System;

    public interface IThread
    {
        void Start();
        void Start(IRunnable runnable);

        void Wake();   // 'Schedule'
        void Wait();        // 'Yield'
        bool Run();        // 'Execute'
        void End();
    }

    public interface IThread_IRunnable
    {
        void Schedule(IRunnable runnable, OOO.Object order);
        void Yield   (IRunnable runnable, OOO.Object order);
        void DisposeEventList (LinkList.Circ.Single.List<Event.Object> events);
        void Done(IRunnable runnable);
    }
}
