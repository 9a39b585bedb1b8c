/*
 * Wraps a node as a parameter: it reads and writes the "Value" attribute and turns relation
 * attributes into objects built by injected factories. Each read goes through the base attribute
 * accessors, checks the returned status, and answers with a SingleResult or ResultList. That
 * result holds either the data or the underlying status paired with a ClientStatus code.
 * Exceptions from the factories are logged and become failed entries in the returned list instead
 * of propagating.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;
using System.Diagnostics;
using Velledex.CCS.Common.Data;

namespace Velledex.CCS.Client.Implementation
{
    public class ParameterBase : BaseNode, IParameterBase
    {
	    /// <summary>
	    /// Builds one write-as-one parameter for each node id listed in the WriteAsOneRelations
	    /// attribute.
	    /// </summary>
	    private readonly IWriteAsOneParameterFactory _writeAsOneParameterFactory;
	    /// <summary>
	    /// Builds action objects from the node ids that ReadActions reads from an attribute.
	    /// </summary>
	    private readonly IActionFactory _actionFactory;

	    public ParameterBase(Node node, IActivityManager activityManager, ISubscriptionActivityManager subActivityManager, IModelContext modelContext, IActionFactory actionFactory, ILogger logger, IWriteAsOneParameterFactory writeAsOneParameterFactory, SystemId systemId)
		    : base(node, activityManager, subActivityManager, logger, modelContext, systemId)
	    {
		    // The base constructor runs before these checks; once construction succeeds neither
		    // factory field is null.
		    if (writeAsOneParameterFactory == null)
			    throw new ArgumentNullException("writeAsOneParameterFactory", "writeAsOneParameterFactory cannot be null.");
		    if (actionFactory == null)
			    throw new ArgumentNullException("actionFactory", "actionFactory cannot be null.");

		    _writeAsOneParameterFactory = writeAsOneParameterFactory;
			_actionFactory = actionFactory;
		}

		/// <summary>
		/// Mirrors the Node overload but starts from a NodeId; its checks and field setup must be
		/// kept in step with the other constructor.
		/// </summary>
		public ParameterBase(NodeId nodeId, IActivityManager activityManager, ISubscriptionActivityManager subActivityManager, IModelContext modelContext, IActionFactory actionFactory, ILogger logger, IWriteAsOneParameterFactory writeAsOneParameterFactory, SystemId systemId)
			: base(nodeId, activityManager, subActivityManager, logger, modelContext, systemId)
		{
			if (writeAsOneParameterFactory == null)
				throw new ArgumentNullException("writeAsOneParameterFactory", "writeAsOneParameterFactory cannot be null.");
			if (actionFactory == null)
				throw new ArgumentNullException("actionFactory", "actionFactory cannot be null.");

			_writeAsOneParameterFactory = writeAsOneParameterFactory;
			_actionFactory = actionFactory;
		}

		/// <summary>
		/// Reads and unwraps "Value". A successful read with no data keeps the attribute status
		/// alongside ErrorGettingParameterValue, while a null value inside the data returns
		/// ErrorGettingParameterValue alone. Either way a caller never gets a successful result
		/// holding null.
		/// </summary>
		public SingleResult<object> GetValue()
		{
			var attribute = GetAttribute("Value");

			if (attribute.Status.IsSuccessful)
			{
				if (attribute.Data == null)
					return new SingleResult<object>(attribute.Status, ClientStatus.ErrorGettingParameterValue);

				object value = attribute.Data.Value;

				if (value == null)
					return new SingleResult<object>(ClientStatus.ErrorGettingParameterValue);

				return new SingleResult<object>(value);
			}
			return new SingleResult<object>(attribute.Status, ClientStatus.ErrorGettingParameterValue);
		}

		/// <summary>
		/// Unwraps the value exactly as GetValue() does, but reads through GetAttributeWithMaxAge,
		/// passing maxAge on unchanged to that base method.
		/// </summary>
		public SingleResult<object> GetValue(int maxAge)
		{
			var attribute = GetAttributeWithMaxAge("Value", maxAge);

			if (attribute.Status.IsSuccessful)
			{
				if (attribute.Data == null)
					return new SingleResult<object>(attribute.Status, ClientStatus.ErrorGettingParameterValue);

				object value = attribute.Data.Value;

				if (value == null)
					return new SingleResult<object>(ClientStatus.ErrorGettingParameterValue);

				return new SingleResult<object>(value);
			}
			return new SingleResult<object>(attribute.Status, ClientStatus.ErrorGettingParameterValue);
		}

		public SingleResult<string> SetValue(object value)
		{
			// A null value is rejected by exception rather than a failed result; any other value
			// is wrapped as the "Value" attribute, and the SetAttribute result is returned as is.
			if (value == null)
				throw new ArgumentNullException("value", "Must provide a valid value");

			var av = new AttributeValue("Value", value);
			return SetAttribute(av);
		}

		/// <summary>
		/// Expands every relation into one entry per parameter node id, successful or failed. For
		/// example, two relations listing three and two ids give five entries.
		/// </summary>
		public ResultList<IWriteAsOneParameter> GetAllWriteAsOneParameters()
		{
			var resultList = new ResultList<IWriteAsOneParameter>();

			var writeAsOneRelationsResult = GetAttribute("WriteAsOneRelations");
			if (writeAsOneRelationsResult.Status.IsSuccessful)
			{
				var writeAsOneRelations = writeAsOneRelationsResult.Data == null ? null : writeAsOneRelationsResult.Data.Value as IEnumerable<WriteAsOneRelation>;
				// Missing data, or a value that is not an IEnumerable<WriteAsOneRelation>, fails
				// the whole list with no underlying status and returns it without entries.
				if (writeAsOneRelations == null)
				{
					resultList.SetStatusFailure(null, ClientStatus.FailedGetWriteAsOneParameter);
                    return resultList;
				}

				foreach (var relation in writeAsOneRelations)
				{
					foreach (var nodeId in relation.ParameterNodeIds)
					{
						// The try sits inside the inner loop, so a factory failure for one id is
						// logged and recorded as a failed entry while the remaining ids are still
						// processed.
						try
						{
							var writeAsOne = _writeAsOneParameterFactory.CreateWriteAsOneParameter(nodeId, ModelContext, Id);
							resultList.AddSingleResult(new SingleResult<IWriteAsOneParameter>(writeAsOne));
						}
						catch (StatusException sx)
						{
						    var logEntry = new LogEntry("A StatusException occurred when attempting to create a WriteAsOne parameter item.",
						                                new List<string> { "General", "Client" },
						                                new Dictionary<string, object> { { "StatusException", sx } },
						                                TraceEventType.Error);
						    Logger.Log(logEntry);
                            // Keeps the status carried by the StatusException so the caller can
                            // see why creation failed.
                            resultList.AddSingleResult(new SingleResult<IWriteAsOneParameter>(sx.Status, ClientStatus.FailedGetWriteAsOneParameter));
						}
						catch (Exception ex)
						{
							var logEntry = new LogEntry("An Exception occurred when attempting to create a WriteAsOne parameter item.",
														new List<string> { "General", "Client" },
												        new Dictionary<string, object> { { "Exception", ex } },
												        TraceEventType.Error);
                            Logger.Log(logEntry);
                            // A general exception has no status to pass on, so the entry carries
                            // only FailedGetWriteAsOneParameter.
                            resultList.AddSingleResult(new SingleResult<IWriteAsOneParameter>(null, ClientStatus.FailedGetWriteAsOneParameter));
                        }
					}
				}
			}
			else
			{
				// A failed read of the relations attribute fails the list as a whole, carrying the
				// read status.
				resultList.SetStatusFailure(writeAsOneRelationsResult.Status, ClientStatus.FailedGetWriteAsOneParameter);
			}

			return resultList;
		}

		/// <summary>
		/// The three action getters differ only in the attribute name handed to ReadActions.
		/// </summary>
		public ResultList<IAction> GetPreEditActionList()
		{
			return ReadActions("PreEditActions");
		}

		public ResultList<IAction> GetPostEditActionList()
		{
			return ReadActions("PostEditActions");
		}

		public ResultList<IAction> GetRefreshActionList()
		{
			return ReadActions("RefreshActions");
		}

	    /// <summary>
	    /// Reads an attribute expected to hold an IEnumerable&lt;NodeId&gt; and creates one action
	    /// per id through the action factory, tied to this node's ModelContext and Id.
	    /// </summary>
	    protected ResultList<IAction> ReadActions(string attributeName)
	    {
			var resultList = new ResultList<IAction>();

			var attribute = GetAttribute(attributeName);

		    // Only a failed attribute read goes through SetStatusFailure, with
		    // GetActionListFailed; errors while creating actions are added as entries instead.
		    if (attribute.Status.IsSuccessful)
		    {
		        // When the data is missing or of another type, nodeIds is null, the foreach below
		        // throws, and the general catch turns that into one failed entry.
		        var nodeIds = attribute.Data == null ? null : attribute.Data.Value as IEnumerable<NodeId>;

                // Create all available actions
                try
                {
                    // Unlike the write-as-one loop, the try wraps the whole loop. The first
                    // failing id therefore stops creation, leaving the actions already added
                    // followed by one failed entry.
                    foreach (NodeId item in nodeIds)
                    {
                        var action = _actionFactory.CreateAction(item, ModelContext, Id);
                        resultList.AddSingleResult(new SingleResult<IAction>(action));
                    }
                }
                catch (StatusException sx)
                {
                    var logEntry = new LogEntry("A StatusException occurred while attempting to create an Action.",
                                                new List<string> { "General", "Client" },
                                                new Dictionary<string, object> { { "StatusException", sx } },
                                                TraceEventType.Error);
                    Logger.Log(logEntry);
                    resultList.AddSingleResult(new SingleResult<IAction>(sx.Status, ClientStatus.FailedGetPostEditActionList));
                }
                catch (Exception ex)
                {
                    var logEntry = new LogEntry("An Exception occurred while attempting to create an Action.",
                                                new List<string> { "General", "Client" },
                                                new Dictionary<string, object> { { "Exception", ex } },
                                                TraceEventType.Error);
                    Logger.Log(logEntry);
                    resultList.AddSingleResult(new SingleResult<IAction>(null, ClientStatus.FailedGetPostEditActionList));
                }
            }
		    else
		        resultList.SetStatusFailure(attribute.Status, ClientStatus.GetActionListFailed);

			return resultList;
	    }
    }
}
