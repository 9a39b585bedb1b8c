using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Logging;
using Velledex.CCS.UipHosting.Interfaces;


using Fdi.Dtm.Ui;

using System;
using System.Diagnostics;

namespace Velledex.CCS.UipHosting.UipRenderer.Models
{
	/// <summary>
	/// This class is simple model to host the actions from UIP
	/// </summary>
	public class UipActionsModel : IUipActionsModel
	{
		/// <summary>
		/// Set only by the constructor, which never leaves it null.
		/// </summary>
		private readonly ILogger logger = null;
		/// <summary>
		/// Gets IApplicationSpecificActions object containing the information regarding the custom action exposed by the UIP
		/// </summary>
		public IApplicationSpecificActions ApplicationSpecificActions
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets IStandardActions object containing the information regarding the standard FDI action supported by the UIP
		/// </summary>
		public IStandardActions StandardActions
		{
			get;
			private set;
		}

		#region Constructor

		/// <summary>
		/// Constructor for UipActionsModel 
		/// </summary>
		/// <param name="standardActions">standadrd action object containing the information regarding the standard FDI action supported by the UIP</param>
		/// <param name="applicationSpecificActions">custom action object containing the information regarding the custom action exposed by the UIP</param>
		/// <param name="uipInstanceId">The UIP instance ID.</param>
		/// <param name="systemId">The system ID to use in log entries.</param>
		/// <param name="logger">The logger to use for logging.</param>
		public UipActionsModel(IStandardActions standardActions, IApplicationSpecificActions applicationSpecificActions, IUipInstanceId uipInstanceId, SystemId systemId, ILogger logger)
		{
			// The system ID, instance ID and logger are needed to write the null-action log
			// entries below, so they are checked before any property is assigned.
			if (systemId == null)
			{
				throw new ArgumentNullException(nameof(systemId));
			}
			if (uipInstanceId == null)
			{
				throw new ArgumentNullException(nameof(uipInstanceId));
			}
			if (logger == null)
			{
				throw new ArgumentNullException(nameof(logger));
			}
			// The logger is stored before the checks below so that the instance is fully set even
			// when both action sets are missing.
			this.logger = logger;
			this.ApplicationSpecificActions = applicationSpecificActions;
			this.StandardActions = standardActions;
			// Both action sets may be null; a null set is only logged at Information level and
			// kept as is, so consumers of ApplicationSpecificActions and StandardActions must
			// check for null themselves.
			if (this.ApplicationSpecificActions == null)
			{
				logger.Log(new UipActionsModelLogEntry("ApplicationSpecificActions is null.", systemId, uipInstanceId.UipId, TraceEventType.Information));
			}
			if (this.StandardActions == null)
			{
				logger.Log(new UipActionsModelLogEntry("StandardActions is null.", systemId, uipInstanceId.UipId, TraceEventType.Information));
			}
		}

		#endregion
	}
}
