/*
 * Base for diagnostic events that each produce a RootObject and report a SystemId. Two helpers
 * build a root object holding one versioned event. The event carries a header (timeline type,
 * area, entity, label, event type, trace ids) and string details. One helper marks a point in time
 * and the other a span with a start and an end. GetValue renders a value's data, quality and both
 * timestamps as one string.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Diagnostics.JSON;
using System;
using System.Collections.Generic;
using LogEntry = Velledex.CCS.Common.Logging.Interfaces.LogEntry;

namespace Velledex.CCS.Diagnostics
{
    public abstract class RootObjectDiagnosticEvent : DiagnosticEvent
    {
        // Supported versions of the event
        public static string Version_1_0_0 = "1.0.0";
        /// <summary>
        /// Stamped into the Version field of each event the helpers build.
        /// </summary>
        public static string CurrentVersion = Version_1_0_0;
        public static string PointOfInterestTimelineEventType = "pointofinterest";
        public static string TimespanTimelineEventType = "timespan";
        /// <summary>
        /// 12-hour clock with an AM/PM designator and milliseconds. It formats with the current
        /// culture because no format provider is passed.
        /// </summary>
        public static string DateTimeFormat = "MM/dd/yyyy hh:mm:ss.fff tt";

        public static string StringDetailType = "string";

        public abstract RootObject MakeRootObject();

        public abstract SystemId GetId();

        protected RootObject MakePointOfInterestEvent(SystemId sId, string label, string eventType, List<string> traceIds,
            string details, DateTime timeOfEvent, string area)
        {
            var root = new RootObject { Events = new List<Event>() };

            // Header and Data use nested initializers, so they set properties on objects the Event
            // already holds rather than assigning new ones. The trace id list is shared with the
            // caller, not copied.
            var evt = new Event
            {
                Version = CurrentVersion,
                Header = { TimelineEventType = PointOfInterestTimelineEventType, Area = area, Entity = sId.ToString(), Label = label, EventType = eventType, TraceIds = traceIds },
                Data = { StartTime = timeOfEvent.ToString(DateTimeFormat) }
            };

            // Details is assumed to already exist on Data, since it is written through rather than
            // created.
            evt.Data.Details.Type = StringDetailType;
            evt.Data.Details.Data = details;

            root.Events.Add(evt);

            return root;
        }

        protected RootObject MakeTimeSpanEvent(SystemId sId, string label, string eventType, List<string> traceIds,
            string details, DateTime startTime, DateTime endTime, string area)
        {
            var root = new RootObject { Events = new List<Event>() };

            // Unlike the point-of-interest helper, this copies the trace id list, so later changes
            // to the caller's list do not reach the event.
            var evt = new Event
            {
                Version = CurrentVersion,
                Header = { TimelineEventType = TimespanTimelineEventType, Area = area, Entity = sId.ToString(), Label = label, EventType = eventType, TraceIds = new List<string>(traceIds) },
                Data = { StartTime = startTime.ToString(DateTimeFormat) }
            };

            evt.Data.EndTime = endTime.ToString(DateTimeFormat);
            evt.Data.Details.Type = StringDetailType;
            evt.Data.Details.Data = details;

            root.Events.Add(evt);

            return root;
        }

        protected string GetValue(Value value)
        {
            return string.Format("Data [{0}], Quality [{1}], SourceTS [{2}], ServerTS [{3}]", value.Data, value.Quality, value.Timestamp.SourceTimestamp, value.Timestamp.ServerTimestamp);
        }
    }
}
