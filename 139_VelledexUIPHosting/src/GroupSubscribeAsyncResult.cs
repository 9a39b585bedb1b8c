using System;
using Fdi;
using Fdi.DeviceAccess;

namespace Velledex.UIPHosting
{
    ///<summary>
    /// The GroupSubscribeAsyncResult class holds the group subscribe result
    ///</summary>
    public class GroupSubscribeAsyncResult
    {
        /// <summary>
        /// Plain holder for one group subscribe request; none of the setters validate, so any field
        /// may still be null or an empty Guid when read.
        /// </summary>
        private Guid _groupId;
        private MonitoredSubscriptionItem _monitoredSubscriptionItem;
        /// <summary>
        /// Kept with the group id and item so a completed asynchronous subscribe can be matched
        /// back to the group that started it.
        /// </summary>
        private AsyncResult<FdiList<SubscribeResult>> _asynscResult;

        ///<summary>
        /// The GroupSubscribeAsyncResult class holds the group subscribe result
        ///</summary>
        public Guid GroupId
        {
            get
            {
                return _groupId;
            }

            set
            {
                _groupId=value;
            }
        }

        ///<summary>
        /// The GroupSubscribeAsyncResult class holds the group subscribe result
        ///</summary>
        public MonitoredSubscriptionItem MonitoredSubscriptionItem
        {
            get
            {
                return _monitoredSubscriptionItem;
            }

            set
            {
                _monitoredSubscriptionItem = value;
            }
        }

        ///<summary>
        /// The GroupSubscribeAsyncResult class holds the group subscribe result
        ///</summary>
        public AsyncResult<FdiList<SubscribeResult>> AynscResult
        {
            get
            {
                return _asynscResult;
            }

            set
            {
                _asynscResult = value;
            }
        }
    }
}
