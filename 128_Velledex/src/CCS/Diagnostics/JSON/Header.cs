/*
 * Holds the header fields of one serialized event: event and timeline types, entity, area, label
 * and a list of trace ids, all plain strings set without validation.
 */
using System;
using System.Collections.Generic;

namespace Velledex.CCS.Diagnostics.JSON
{
    public class Header
    {
        private String _eventType;
        private String _timelineEventType;
        private String _entity;
        private String _area;
        private String _label;
        /// <summary>
        /// No constructor creates this list, so TraceIds stays null until a caller assigns one, and
        /// with the default serializer settings it is written as null.
        /// </summary>
        private List<String> _traceIds;

        public String EventType
        {
            get
            {
                return _eventType;
            }
            set
            {
                _eventType = value;
            }
        }

        public String TimelineEventType
        {
            get
            {
                return _timelineEventType;
            }
            set
            {
                _timelineEventType = value;
            }
        }

        public String Entity
        {
            get
            {
                return _entity;
            }
            set
            {
                _entity = value;
            }
        }

        public String Area
        {
            get
            {
                return _area;
            }
            set
            {
                _area = value;
            }
        }

        public String Label
        {
            get
            {
                return _label;
            }
            set
            {
                _label = value;
            }
        }

        /// <summary>
        /// The getter returns the stored list itself, so adding to it changes this header in place.
        /// </summary>
        public List<String> TraceIds
        {
            get
            {
                return _traceIds;
            }
            set
            {
                _traceIds = value;
            }
        }
    }
}
