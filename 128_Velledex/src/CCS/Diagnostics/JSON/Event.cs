/*
 * Models one serialized event: a version string, a Header and a Data section, held in
 * RootObject.Events.
 */
using System;

namespace Velledex.CCS.Diagnostics.JSON
{
    public class Event
    {
        private String _version;
        private Header _header;
        private Data _data;

        /// <summary>
        /// Both sections are built up front, so callers can fill their fields without creating them
        /// and a fresh Event serializes with objects, not nulls; Version stays null until set.
        /// </summary>
        public Event()
        {
            this.Header = new Header();
            this.Data = new Data();
        }

        public String Version
        {
            get
            {
                return _version;
            }
            set
            {
                _version = value;
            }
        }

        public Header Header
        {
            get
            {
                return _header;
            }
            set
            {
                _header = value;
            }
        }

        public Data Data
        {
            get
            {
                return _data;
            }
            set
            {
                _data = value;
            }
        }
    }
}
