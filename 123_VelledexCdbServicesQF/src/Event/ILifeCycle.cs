namespace Velledex.CdbServices.QF.Event
{
    using System;
    using Interfaces;

    /// <summary>
    /// Life-cycle operations of an event object: entering a receiver,
    /// forwarding to the next receiver, execution, rejection and completion.
    /// </summary>
    public interface ILifeCycle : IDisposable
    {
        /// <summary>
        /// Moves the event from one receiver to the next; the result is the receiver's answer.
        /// </summary>
        bool LC_Forward(DEL_EventIn from, DEL_EventIn to);

        void LC_Enter(DEL_EventIn eventHandler);

        /// <summary>
        /// The default of null executes without naming a handler.
        /// </summary>
        void LC_Exec(DEL_EventIn eventHandler = null);

        bool LC_Reject(DEL_EventIn eventHandler);

        void LC_Done();
    }


}
