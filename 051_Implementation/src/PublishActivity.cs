/*
 * Merges repeated attribute-update requests into asynchronous reads whose results are published to
 * subscribers. Each language has a DataIdState in dataIdStates, which UpdateAttributes and
 * ReadCallback share under syncRoot. At most one read per language is in flight. Requests that
 * arrive during a read set one pending flag, and ReadCallback turns that flag into a single
 * follow-up read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Framework.Core.Subscription;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;

public class PublishActivity : IAttributeUpdater
{
	public PublishActivity(IActionInvoker actionInvoker, ISubscriptionManager subscriptionManager, ILogger logger, IAddressSpace addressSpace, CallContext callContext)
	{
		this.actionInvoker = actionInvoker;
		this.subscriptionManager = subscriptionManager;
		this.logger = logger;
		this.addressSpace = addressSpace;
		this.callContext = callContext;
	}

	public void UpdateAttributes(NodeKey target, IEnumerable<string> languages)
	{
		// ToList snapshots the languages before any read begins.
		foreach (string language in languages.ToList<string>())
		{
			// The decision is recorded inside the lock, and Read is called after the lock is
			// released.
			bool startRead = false;
			lock (this.syncRoot)
			{
				DataIdState dataIdState = this.GetState(language);
				if (!dataIdState.IsReading)
				{
					dataIdState.IsReading = true;
					startRead = true;
				}
				else if (!dataIdState.IsReadPending)
				{
					// A second request during a read marks one follow-up. A third or later request
					// changes nothing, so all of them merge into that one extra read.
					dataIdState.IsReadPending = true;
				}
			}
			if (startRead)
			{
				this.Read(target, language);
			}
		}
	}

	private void Read(NodeKey target, string language)
	{
		// Reads only the target's key, at path "/" of the target's node.
		ReadSpecifier readSpecifier = new ReadSpecifier(target.GetNode().NodeId, "/", new string[]
		{
			target.GetKey()
		}, this.callContext, target.GetSystemId());
		// Carries the target and the language to ReadCallback through AsyncState.
		ReadCallbackContext context = new ReadCallbackContext(target, language);
		this.actionInvoker.BeginInvokeAction<ReadSpecifier, SynchronousReadActivity, ReadResult>(readSpecifier.Id, readSpecifier.CallContext, readSpecifier, new AsyncCallback(this.ReadCallback), context);
	}

	private DataIdState GetState(string language)
	{
		DataIdState dataIdState = null;
		if (this.dataIdStates.ContainsKey(language))
		{
			dataIdState = this.dataIdStates[language];
		}
		else
		{
			dataIdState = new DataIdState();
			this.dataIdStates[language] = dataIdState;
		}
		return dataIdState;
	}

	private void ReadCallback(IAsyncResult asyncResult)
	{
		try
		{
			ReadCallbackContext context = (ReadCallbackContext)asyncResult.AsyncState;
			NodeKey target = context.Target;
			try
			{
				// Failures from EndInvokeAction or InboundPublish are logged and not rethrown, so
				// the state update below still runs.
				ReadResult readResult = this.actionInvoker.EndInvokeAction<ReadResult>(asyncResult);
				this.subscriptionManager.InboundPublish(target, context.Language, readResult);
			}
			catch (Exception readException)
			{
				LogEntry readLogEntry = new LogEntry(string.Format("An External unhandled exception occurred while executing ReadCallback() in publish activity for dataId having node id {0} and attribute {1}", target.GetNode().NodeId, target.GetKey()), new List<string>
				{
					"General",
					"Information Model"
				}, null, TraceEventType.Error);
				readLogEntry.ExtendedProperties.Add("NodeId", target.GetNode().NodeId);
				readLogEntry.ExtendedProperties.Add("AttributeName", target.GetKey());
				readLogEntry.ExtendedProperties.Add("Language", context.Language);
				readLogEntry.ExtendedProperties.Add("Exception", readException);
				this.logger.Log(readLogEntry);
			}
			lock (this.syncRoot)
			{
				try
				{
					// States are keyed by language only. If the language key is missing, the
					// indexer throws and the inner catch logs the error.
					DataIdState dataIdState = this.dataIdStates[context.Language];
					if (dataIdState.IsReadPending)
					{
						dataIdState.IsReadPending = false;
						// IsReading stays true, so the language remains busy. The follow-up read
						// reuses the target of the read that just finished.
						this.Read(target, context.Language);
					}
					else
					{
						// Clearing the flag lets the next UpdateAttributes call start a new read.
						dataIdState.IsReading = false;
					}
				}
				catch (Exception ex)
				{
					LogEntry logEntry = new LogEntry(string.Format("Unhandled exception occured while executing ReadCallback() in publish activity for dataId having node id {0} and attribute {1}", target.GetNode().NodeId, target.GetKey()), new List<string>
					{
						"General",
						"Information Model"
					}, null, TraceEventType.Error);
					logEntry.ExtendedProperties.Add("NodeId", target.GetNode().NodeId);
					logEntry.ExtendedProperties.Add("AttributeName", target.GetKey());
					logEntry.ExtendedProperties.Add("Exception", ex);
					this.logger.Log(logEntry);
				}
			}
		}
		catch (Exception callbackException)
		{
			// Catches failures outside the inner blocks, such as a failed AsyncState cast, so
			// nothing escapes the callback.
			LogEntry callbackLogEntry = new LogEntry(string.Format("Unhandled exception occured while executing ReadCallback() in publish activity", new object[0]), new List<string>
			{
				"General",
				"Information Model"
			}, null, TraceEventType.Error);
			callbackLogEntry.ExtendedProperties.Add("Exception", callbackException);
			this.logger.Log(callbackLogEntry);
		}
	}

	private readonly IActionInvoker actionInvoker;

	private readonly ISubscriptionManager subscriptionManager;

	private readonly ILogger logger;

	private readonly IAddressSpace addressSpace;

	private readonly CallContext callContext;

	/// <summary>
	/// States are created on demand by GetState and are never removed.
	/// </summary>
	private readonly IDictionary<string, DataIdState> dataIdStates = new Dictionary<string, DataIdState>();

	private readonly object syncRoot = new object();
}
