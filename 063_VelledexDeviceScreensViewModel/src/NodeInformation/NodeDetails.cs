/*
 * Holds descriptive data about one device node (description, tag, type, revision, protocol, part
 * number, lock and latency flags, connection status and a selected audit-trail time) as settable
 * properties, and defines when two nodes are the same. Equality looks only at the system id and
 * the view data source; every other property is ignored by that comparison.
 */
using Velledex.DeviceScreens.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.Utilities.Common;
using System;

namespace Velledex.DeviceScreens.ViewModel.NodeInformation
{
    public class NodeDetails : INodeDetails, INodeSpecifier, IEquatable<INodeSpecifier>, IDisposable
    {
        /// <summary>
        /// Each backing field below is read and written only through its matching property, which
        /// adds no checks or change notifications, so any value, including null for the reference
        /// types, is stored exactly as given.
        /// </summary>
        private string _description;
        private string _deviceTag;
        private string _deviceType;
        private string _deviceRevision;
        private Protocol _protocol;
        private bool _isSisLocked;
        private SystemId _systemId;
        private ViewDataSource _viewDataSource;
        private bool _isHighLatency;
        private IDeviceConnectionStatus _deviceConnectionStatus;
        private DateTime _selectedDateTime;
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }

        public string DeviceTag
        {
            get
            {
                return _deviceTag;
            }
            set
            {
                _deviceTag = value;
            }
        }

        public string DeviceType
        {
            get
            {
                return _deviceType;
            }
            set
            {
                _deviceType = value;
            }
        }

        public string DeviceRevision
        {
            get
            {
                return _deviceRevision;
            }
            set
            {
                _deviceRevision = value;
            }
        }

       

        public Protocol DeviceProtocol
        {
            get
            {
                return _protocol;
            }
            set
            {
                _protocol = value;
            }
        }

        /// <summary>
        /// Gets or sets the part number of the device type.
        /// </summary>
        public string PartNumber { get; set; }

        public bool IsSisLocked
        {
            get
            {
                return _isSisLocked;
            }
            set
            {
                _isSisLocked = value;
            }
        }

        public SystemId NodeSystemId
        {
            get
            {
                return _systemId;
            }
            set
            {
                _systemId = value;
            }
        }

        public ViewDataSource NodeViewDataSource
        {
            get
            {
                return _viewDataSource;
            }
            set
            {
                _viewDataSource = value;
            }
        }

        public bool IsHighLatency
        {
            get
            {
                return _isHighLatency;
            }
            set
            {
                _isHighLatency = value;
            }
        }

        public IDeviceConnectionStatus DeviceConnectionStatus
        {
            get
            {
                return _deviceConnectionStatus;
            }
            set
            {
                _deviceConnectionStatus = value;
            }
        }
        /// <summary>
        /// Until it is set, this returns default(DateTime), which is DateTime.MinValue.
        /// </summary>
        public DateTime AuditTrailSelecteDateTime
        {
            get
            {
                return _selectedDateTime;
            }
            set
            {
                _selectedDateTime = value;
            }
        }


        /// <summary>
        /// The body is empty, so disposing changes no property and the object can still be read
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
           
        }

        /// <summary>
        /// Takes any INodeSpecifier rather than only NodeDetails, so nodes with equal NodeSystemId
        /// and NodeViewDataSource compare equal; for example, two nodes sharing a system id and
        /// data source but tagged A and B are equal.
        /// </summary>
        public bool Equals(INodeSpecifier other)
        {
            bool returnValue;
            // A null argument is never equal.
            if (other == null)
            {
                return false;
            }
            // The && short-circuits, so the view data sources are compared only after the system
            // ids already match.
            returnValue = (this.NodeSystemId.Equals(other.NodeSystemId) && this.NodeViewDataSource.Equals(other.NodeViewDataSource));
            return returnValue;
        }
    }
}
