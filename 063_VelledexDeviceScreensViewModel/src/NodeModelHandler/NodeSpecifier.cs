namespace Velledex.DeviceScreens.ViewModel.NodeModelHandler
{
	using System;

	using CCS.Common.Data;

	using Velledex.Utilities.Common;

	using Interfaces;

	/// <summary>
	/// Classs with the specifics about a node that needs to be connsidered for remote access in a multnode context.
	/// </summary>
	public class NodeSpecifier : INodeSpecifier
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="NodeSpecifier"/> class.
		/// </summary>
		/// <param name="deviceId">The device identifier.</param>
		/// <param name="selectedView">The selected view.</param>
		public NodeSpecifier(SystemId deviceId, ViewDataSource selectedView)
		{
			// The device id is validated through its string form. An id whose text is null, empty
			// or whitespace is rejected with ArgumentNullException, even though the id itself is
			// not null.
			if (string.IsNullOrEmpty(deviceId.ToString()) || string.IsNullOrWhiteSpace(deviceId.ToString()))
			{
				throw new ArgumentNullException("deviceId");
			}

			// The system id is fixed after construction. The view data source and the status flags
			// stay settable so the same specifier can follow view and connection changes.
			NodeSystemId = deviceId;
			NodeViewDataSource = selectedView;
		}

		#endregion

		#region Properties    

		/// <summary>
		/// Gets the NodeSystemId
		/// </summary>
		public SystemId NodeSystemId { get; private set; }

		/// <summary>
		/// Gets the node view data source.
		/// </summary>
		/// <value>
		/// The node view data source.
		/// </value>
		public ViewDataSource NodeViewDataSource { get; set; }

		/// <summary>
		/// Gets or sets the IsSisLocked
		/// </summary>
		public bool IsSisLocked { get; set; }

		/// <summary>
		/// Gets or sets is Data Cache High Latency
		/// </summary>
		public bool IsHighLatency { get; set; }

		/// <summary>
		/// Gets or sets the device connection status.
		/// </summary>
		/// <value>
		/// The device connection status.
		/// </value>
		public IDeviceConnectionStatus DeviceConnectionStatus { get; set; }

		/// <summary>
		/// Gets or sets the audit trail selecte date time.
		/// </summary>
		/// <value>
		/// The audit trail selecte date time.
		/// </value>
		public DateTime AuditTrailSelecteDateTime { get; set; }
		#endregion
		#region Public Methods

	    /// <summary>
		/// Determine whether or not another specifier is equal to this one
		/// </summary>
		/// <param name="other">Another specifier object</param>
		/// <returns>True if this is equal to the other object, or False if it isn't</returns>
		public bool Equals(INodeSpecifier other)
		{
			var retVal = false;

			// A null other specifier is never equal, so false is returned without touching its
			// members.
			if (other != null)
		    {
		        var otherViewDataSource = other.NodeViewDataSource;

				// Only the system id and the view data source take part in equality. Lock,
				// latency, connection status and audit trail time are ignored, so two specifiers
				// that differ only in these compare equal.
				retVal =
						NodeSystemId.Equals(other.NodeSystemId) &&
						NodeViewDataSource.Equals(otherViewDataSource);
			}

			return retVal;
		}

		#endregion


		#region Dispose Pattern

		/// <summary>
		/// Implements IDispoable.Dispose
		/// </summary>
		public void Dispose()
		{
			// Dispose has no resources to release, and the class has no finalizer, so the
			// disposing flag is always true.
			Dispose(true);
		}

		/// <summary>
		/// Places Dispose logic in an overridable location, intended to facilitate the IDisposable pattern
		/// </summary>
		/// <param name="disposing">True IFF the caller is Dispose, False if the caller is the finalizer</param>
		private void Dispose(bool disposing)
		{
			
		}

		#endregion



	}
}
