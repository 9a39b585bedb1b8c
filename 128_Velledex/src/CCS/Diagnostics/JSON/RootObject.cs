/*
 * Top of the serialized tree; its Events list becomes the JSON events array.
 */
using System.Collections.Generic;

namespace Velledex.CCS.Diagnostics.JSON
{
    public class RootObject
    {
        private List<Event> _events;

        /// <summary>
        /// Starting with an empty list lets callers add events at once.
        /// </summary>
        public RootObject()
        {
            this.Events = new List<Event>();
        }

        public List<Event> Events
        {
            get
            {
                return _events;
            }
            set
            {
                _events = value;
            }
        }
    }
}
