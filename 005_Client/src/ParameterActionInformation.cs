/*
 * Captures, at construction, the parameter linked to an action together with the action type and
 * parameter bit, so the getters only return stored values. The parameter is looked up only for
 * five parameter-related action types; any other type stores an empty result with
 * NotParameterAction. Lookup failures are logged and stored as a failed result instead of being
 * thrown, so creating this object and calling GetParameter never surface a parameter-creation
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.Serializer;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;

/// <summary>
/// Internal implementation of IAdditionalActionInformation.
///
/// This allows for the process of initialization messages that the client wants to retrieve before
/// the client receives the ActionRequestForwarder callback.
/// </summary>
public class ParameterActionInformation : IAdditionalActionInformation
{
	/// <summary>
	/// Holds either the created parameter or a failure status; it is assigned exactly once on every
	/// constructor path.
	/// </summary>
	private readonly SingleResult<IParameter> _parameter;
	private readonly ActionTypeEnum			  _actionType;
	private readonly uint					  _parameterBit;

	public ParameterActionInformation(IParameterFactory parameterFactory, NodeId imInformationObject, ActionTypeEnum type, uint parameterBit, IModelContext modelContext,
		ILogger logger, SystemId systemId )
	{
		if ( parameterFactory == null )
			throw new ArgumentNullException( nameof(parameterFactory), "parameterFactory cannot be null" );

		if ( modelContext == null )
			throw new ArgumentNullException( nameof(modelContext), "modelContext cannot be null" );

		if ( logger == null )
			throw new ArgumentNullException( nameof(logger), "logger cannot be null" );

		// Only these five action types carry a parameter node; for example, ParameterInput
		// triggers a lookup, while any type outside this list skips it.
		if ( type == ActionTypeEnum.ParameterSelect ||
		     type == ActionTypeEnum.ParameterInput ||
		     type == ActionTypeEnum.InputByParameter ||
		     type == ActionTypeEnum.CommandByParameter ||
		     type == ActionTypeEnum.SelectByParameter )
		{
			try
			{
				IParameter parameter = parameterFactory.CreateParameterFromNodeId( imInformationObject, modelContext, systemId );
				_parameter = new SingleResult<IParameter>( parameter );
			}
			catch ( StatusException ex )
			{
				// A StatusException keeps its own Status alongside ParameterCreationFailed, so
				// callers can see why creation failed.
				_parameter = new SingleResult<IParameter>( ex.Status, ClientStatus.ParameterCreationFailed );

				LogEntry logEntry = new LogEntry( "An Exception occurred while attempting create a parameter from the NodeId in the imInformationObject in the action request from IM.",
					new List<string>() { "General", "Client" },
					new Dictionary<string, object>() { { "Exception", ex } },
					System.Diagnostics.TraceEventType.Error );
				logger.Log( logEntry );
			}
			catch ( Exception ex )
			{
				// Any other exception stores a null parameter with only ParameterCreationFailed;
				// the exception itself is kept only in the log entry.
				_parameter = new SingleResult<IParameter>( null, ClientStatus.ParameterCreationFailed );

				LogEntry logEntry = new LogEntry( "An Exception occurred while attempting create a parameter from the NodeId in the imInformationObject in the action request from IM.",
					new List<string>() { "General", "Client" },
					new Dictionary<string, object>() { { "Exception", ex } },
					System.Diagnostics.TraceEventType.Error );
				logger.Log( logEntry );
			}
		}
		else
		{
			_parameter = new SingleResult<IParameter>( null, ClientStatus.NotParameterAction );
		}

		_actionType = type;
		// Stored as given for every action type, including types with no parameter lookup.
		_parameterBit = parameterBit;

	}

	/// <see cref="IAdditionalActionInformation.GetParameter()"/>
	public SingleResult<IParameter> GetParameter()
	{
		return _parameter;
	}

	/// <see cref="IAdditionalActionInformation.GetActionType()"/>
	public ActionTypeEnum GetActionType()
	{
		return _actionType;
	}

	/// <see cref="IAdditionalActionInformation.GetParameterBit()"/>
	public uint GetParameterBit()
	{
		return _parameterBit;
	}
}
