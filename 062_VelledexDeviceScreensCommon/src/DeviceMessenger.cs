using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velledex.DeviceScreens.Common.Interfaces;

namespace Velledex.DeviceScreens.Common
{
    public class DeviceMessenger : IDeviceMessenger, IDisposable
    {
        #region Private Fields

        private readonly object _lock = new object();
        /// <summary>
        /// Keyed by member name, so at most one member is held for each name.
        /// </summary>
        private readonly ConcurrentDictionary<MessengerName, IMessengerMember> notificationDest 
            = new ConcurrentDictionary<MessengerName, IMessengerMember>();


        #endregion

        /// <summary>
        /// Register
        /// </summary>
        /// <param name="member"></param>
        public void Register(IMessengerMember member)
        {
            if (member == null)
            {
                return;
            }

            // If the name is already registered, the first member stays in the table, but this
            // member still gets its Messenger set.
            notificationDest.TryAdd(member.MemberName, member);
            member.Messenger = this;
        }

        /// <summary>
        /// Unregister
        /// </summary>
        /// <param name="member"></param>
        public void Unregister(IMessengerMember member)
        {
            if (member == null)
            {
                return;
            }

            // Removes the entry only when this member is the one held for its name. Messenger is
            // cleared on the passed member either way.
            ((ICollection<KeyValuePair<MessengerName, IMessengerMember>>)notificationDest)
                .Remove(new KeyValuePair<MessengerName, IMessengerMember>(member.MemberName, member));
            member.Messenger = null;
        }

        /// <summary>
        /// Send
        /// </summary>
        /// <param name="type"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public Task Send(MessengerName recepient, MessageType type, object message = null)
        {
            IMessengerMember receiver = null;

            if (notificationDest.TryGetValue(recepient, out receiver))
            {
                // Runs synchronously on the caller's thread before the completed task is returned.
                // Exceptions from Receive reach the caller directly. An unknown recipient is
                // skipped without notice.
                receiver.Receive(type, message);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Dispose of unmanaged resources.
            Dispose(true);
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing">Flag to indicate whether it is safe to access .Net objects owned by this object. 
        /// Release of unmanaged resources owned by this instance do not use the flag.</param>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Free the owned objects.
                notificationDest.Values.ToList().ForEach(x => x.Messenger = null);
                // Back-references are cleared before the table is emptied, so no member keeps a
                // messenger that no longer routes messages.
                notificationDest.Clear();
            }

            // No unmanaged resources owned by us.
        }
    }
}
