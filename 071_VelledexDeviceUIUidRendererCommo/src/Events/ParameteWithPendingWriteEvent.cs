/*
 * Payload and event type for announcing a parameter view model together with whether it has a
 * write pending. The payload cannot be changed: both values go from the constructor into readonly
 * fields, and the event class adds nothing beyond fixing the payload type.
 */
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Events;

namespace Velledex.DeviceUI.UidRenderer.Common.Events
{
    public class ParameteWithPendingWriteData
    {
        private readonly IParameterViewModel _parameter;
        private readonly bool _pendingWrite;

        /// <summary>
        /// Neither argument is checked, so Parameter may be null.
        /// </summary>
        public ParameteWithPendingWriteData(IParameterViewModel parameterViewModel, bool hasPendingWrite)
        {
            this._parameter = parameterViewModel;
            _pendingWrite = hasPendingWrite;
        }

        public IParameterViewModel Parameter
        {
            get { return _parameter; }
        }

        public bool HasPendingWrite
        {
            get { return _pendingWrite; }
        }
    }

    public class ParameteWithPendingWriteNotificationEvent : CompositePresentationEvent<ParameteWithPendingWriteData>
    {

    }
}
