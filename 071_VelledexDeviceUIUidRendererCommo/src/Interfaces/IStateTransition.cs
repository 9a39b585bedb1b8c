using System;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    /// <summary>
    /// Transition driven by a subscribable action; disposing it ends the handling of further items
    /// and errors.
    /// </summary>
    public interface IStateTransition<T> : IDisposable
    {
        /// <summary>
        /// Callback method that when invoked will handle the next item processed
        /// </summary>
        Action<T, IContext> HandleNextItem { get; }

        /// <summary>
        /// Callback method that when invoked will handle an error
        /// </summary>
        Action<System.Exception, IContext> HandleError { get; }

        ///<summary>
        /// The next state transition when completing the subscribable action
        /// </summary>
        IState NextState { get; set; }
    }
}
