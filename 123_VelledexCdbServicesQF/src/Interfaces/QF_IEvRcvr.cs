namespace Velledex.CdbServices.QF.Interfaces
{
    using System;
    using QF.Event;

    /// <summary>
    /// Handler shape used to track which receiver holds an event.
    /// </summary>
    public delegate bool DEL_EventIn(Event.Object ev);

    /// <summary>
    /// Defines an event receiver.
    /// </summary>
    public interface IEvRcvr
    {
        /// <summary>
        /// Receives an event object.
        /// </summary>
        /// <param name="ev">an event</param>
        /// <returns></returns>
        bool EventIn(Event.Object ev);
    }
}
