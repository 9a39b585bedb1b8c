/*
 * Holds the polling settings for one data item. Max age, priority and the dynamic flag are fixed
 * by the constructor through private setters. The due time and reference count stay publicly
 * settable for code that schedules and shares the item.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using System;

namespace Velledex.CCS.Fdi.Core
{
    public class PollDataItem
    {
        private UInt32 m_maxAge;
        private UInt32 m_priority;
        private Boolean m_IsDynamic;

        // ************************************************************************
        // PROPERTIES
        // ************************************************************************
        public DateTime DueDateTime { get; set; }

        public UInt32 MaxAge
        {
            // GET
            get { return m_maxAge; }
            // PRIVATE SET
            private set { m_maxAge = value; }
        }

        public UInt32 Priority
        {
            get { return m_priority; }
            private set { m_priority = value; }
        }

        /// <summary>
        /// Set to 0 by the constructor and changed afterwards only by callers, with no bounds kept
        /// here.
        /// </summary>
        public Int32 RefCount { get; set; }

        public Boolean IsDynamic
        {
            get { return m_IsDynamic; }
            private set { m_IsDynamic = value; }
        }

        // ************************************************************************
        // METHODS
        // ************************************************************************
        //    isDynamic - Boolean - is dynamic flag or not dynamic flag
        public PollDataItem( UInt32 maxAge, Boolean isDynamic, UInt32 priority )
        {
            // DueDateTime is not set here and stays at DateTime.MinValue until a caller assigns
            // it.
            MaxAge = maxAge;
            RefCount = 0;
            IsDynamic = isDynamic;
            Priority = priority;
        }
    }
}
