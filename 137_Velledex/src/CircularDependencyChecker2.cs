using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.CircularDependencyChecker;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// This class does checking whether there are circular dependencies. It supports the associated ICircularDependencyChecker interface.
/// </summary>
public class CircularDependencyChecker2 : ICircularDependencyChecker
{
	#region Public Instance Properties

	/// <summary>
	/// Gets or sets the ILogger that problems found in the dependency records are logged to.
	/// </summary>
	public ILogger Logger { get; set; }

	#endregion Public Instance Properties

	#region Public Constructors

	/// <summary>
	/// Constructs a CircularDependencyChecker2 object. The injected ILogger is required to log problems found in the dependency records
	/// </summary>
	/// <param name="logger">An ILogger to log problems found in the dependency records to. Must not be null</param>
	public CircularDependencyChecker2(ILogger logger)
	{
		// The logger is required up front because the stack scan logs every unmatched end record
		// through it without a null check.
		if (logger == null)
		{
			throw new ArgumentNullException(nameof(logger));
		}

		this.Logger = logger;
	}

	#endregion Public Constructors

	#region Public Instance Methods

	/// <summary>
	/// Checks whether there were any circular dependencies in the given IDependencyRecorder for request records.
	/// </summary>
	/// <param name="dependencyRecorder"> The IDependencyRecorder to check for circular dependencies </param>
	/// <returns> A boolean indicating whether there was a circular dependency or not</returns>
	public bool CheckForRequestRecordCircularDependency(IDependencyRecorder dependencyRecorder)
	{
		// Each check pairs one start record type with its end type. Records of any other type in
		// the recorder are ignored by that check.
		return this.CheckCircularDependency<DependencyStartRequestRecord, DependencyEndRequest>(dependencyRecorder);
	}

	/// <summary>
	/// Checks whether there were any circular dependencies in the given IDependencyRecorder for command records.
	/// </summary>
	/// <param name="dependencyRecorder"> The IDependencyRecorder to check for circular dependencies </param>
	/// <returns> A boolean indicating whether there was a circular dependency or not</returns>
	public bool CheckForCommandRecordCircularDependency(IDependencyRecorder dependencyRecorder)
	{
		return this.CheckCircularDependency<StartCommandRecord, DependencyEndCommand>(dependencyRecorder);
	}

	/// <summary>
	/// Checks whether there were any circular dependencies in the given IDependencyRecorder for defaulting records.
	/// </summary>
	/// <param name="dependencyRecorder"> The IDependencyRecorder to check for circular dependencies </param>
	/// <returns> A boolean indicating whether there was a circular dependency or not</returns>
	public bool CheckForDefaultingRecordCircularDependency(IDependencyRecorder dependencyRecorder)
	{
		return this.CheckCircularDependency<DependencyStartDefaultingRecord, DependencyEndDefaulting>(dependencyRecorder);
	}

	/// <summary>
	/// Checks whether there were any circular dependencies in the given IDependencyRecorder for refresh action records.
	/// </summary>
	/// <param name="dependencyRecorder"> The IDependencyRecorder to check for circular dependencies </param>
	/// <returns> A boolean indicating whether there was a circular dependency or not</returns>
	public bool CheckForRefreshActionRecordCircularDependency(IDependencyRecorder dependencyRecorder)
	{
		return this.CheckCircularDependency<DependencyStartVarRefreshActionRecord, DependencyEndVarRefreshAction>(dependencyRecorder);
	}

	/// <summary>
	/// Finds the commands that resulted in the circular dependency resulting the the given dependency recorder.
	/// </summary>
	/// <param name="dependencyRecorder">The dependency recorder to look in to get the commands that caused the circular dependency.</param>
	/// <returns>A collection of the commands that caused the circular dependency.</returns>
	public IEnumerable<CommandListElement> GetCircularDependencyCausingCommands(IDependencyRecorder dependencyRecorder)
	{
		// A list rather than a set keeps the commands in the order their detections appear in the
		// recorder.
		List<CommandListElement> commandList = new List<CommandListElement>();

		//Go through all the IDependencyRecords to find the commands that caused the circular dependency
		foreach (IDependencyRecord dependencyRecord in dependencyRecorder.DependencyRecordList)
		{
			var circularDependencyRecord = dependencyRecord as DependencyDetection;

			if (circularDependencyRecord != null)
			{
				//Get the command record that the circular dependency was detected for
				var commandRecord = circularDependencyRecord.GetRecord() as StartCommandRecord;

				// Detections whose record is not a StartCommandRecord give null here and are
				// skipped, so they add no commands.
				if (commandRecord != null)
				{
					// The same command can be detected more than once. It is listed only once, by
					// the equality CommandListElement defines.
					if (!commandList.Contains(commandRecord.GetCommand()))
					{
						commandList.Add(commandRecord.GetCommand());
					}
				}
			}
		}

		return commandList;
	}

	#endregion Public Instance Methods

	#region Private Instance Methods

	/// <summary>
	/// Private method to base the circular dependency checking of each type of IDependencyRecord on.
	/// </summary>
	/// <typeparam name="TDependencyRecord">The type of IDependencyRecord that will actually be checked for circular dependencies</typeparam>
	/// <typeparam name="TCorrespondingDependencyRecord">The type of the ending record that corresponds to TDependencyRecord.</typeparam>
	/// <param name="dependencyRecorder">The dependency recorder to check for circular dependencies</param>
	/// <returns>A boolean indicating whether there was a circular dependency or not</returns>
	private bool CheckCircularDependency<TDependencyRecord, TCorrespondingDependencyRecord>(IDependencyRecorder dependencyRecorder)
		where TDependencyRecord : class, IDependencyRecord
		where TCorrespondingDependencyRecord : class, IDependencyRelation
	{
		// The returned stack holds only start records that were left without a matching end
		// record.
		Stack<TDependencyRecord> stack = this.CreateStackFromIDependencyRecordList<TDependencyRecord, TCorrespondingDependencyRecord>(dependencyRecorder.DependencyRecordList);

		//Check the stack for records in it, these would be the circular dependency
		return this.CheckStackForCircularDependency(stack, dependencyRecorder);
	}

	/// <summary>
	/// Method to create the stack for determining circular dependencies. This allows writing more performant code to
	/// find circular dependencies.
	/// </summary>
	/// <typeparam name="TDependencyRecord">The type of IDependencyRecord that will actually be checked for circular dependencies</typeparam>
	/// <typeparam name="TCorrespondingDependencyRecord">The type of the ending record that corresponds to TDependencyRecord.</typeparam>
	/// <param name="dependencyRecordList">The dependency record list to be checked for circular dependencies</param>
	/// <returns> A Stack of IDependencyRecord objects for processing via the circular dependency checker</returns>
	private Stack<TDependencyRecord> CreateStackFromIDependencyRecordList<TDependencyRecord, TCorrespondingDependencyRecord>(IEnumerable<IDependencyRecord> dependencyRecordList)
		where TDependencyRecord : class, IDependencyRecord
		where TCorrespondingDependencyRecord : class, IDependencyRelation
	{
		//Go through all the IDependencyRecords in the IDependencyRecorder
		List<IDependencyRecord> dependencyRecordListCopy = dependencyRecordList.ToList();
		Stack<TDependencyRecord> stack = new Stack<TDependencyRecord>();

		// The snapshot is both scanned and attached to each error log entry, so the log shows
		// exactly the records that were scanned.
		foreach (IDependencyRecord dependencyRecord in dependencyRecordListCopy)
		{
			TDependencyRecord tDependencyRecord = dependencyRecord as TDependencyRecord;
			TCorrespondingDependencyRecord tCorrespondingDependencyRecord = dependencyRecord as TCorrespondingDependencyRecord;

			// The start test comes first, so a record that is both a start type and an end type is
			// always pushed and never matched.
			if (dependencyRecord is TDependencyRecord)
			{
				//This is a starting record, so it should be put in the stack.
				stack.Push(tDependencyRecord);
			}
			else if (tCorrespondingDependencyRecord != null)
			{
				if (stack.Any())
				{
					// Only the top of the stack is compared. An end record that matches a start
					// further down is logged and dropped, and the stack is left unchanged.
					if (tCorrespondingDependencyRecord.DependsOn((IDependencyRecord)stack.Peek()))
					{
						//The ending record matches the top of the stack, so its starting record is popped off
						stack.Pop();
					}
					else
					{
						string errorMessage = "Unexpected IDependencyEndRecord in the DependencyRecorder no starting IDependencyRecords match this one.";
						LogEntry noMatchingStartRecordLog = new LogEntry(
							errorMessage,
							new List<string>() { "General", "ConfigurationManager", "Configuration" },
							new Dictionary<string, object>() { { "DependencyRecord", tCorrespondingDependencyRecord }, { "DependencyRecordList", dependencyRecordListCopy } },
							TraceEventType.Error);
						// A mismatch is logged but not thrown, and scanning continues with the
						// next record.
						this.Logger.Log(noMatchingStartRecordLog);
					}
				}
				else
				{
					// An end record that arrives before any start, or after all starts were
					// matched, lands here and is also only logged.
					string errorMessage = "Unexpected IDependencyEndRecord in the DependencyRecorder, the stack is already empty so no matching starting IDependencyRecords could be found.";
					LogEntry circularDependencyNoMatchingStartRecords = new LogEntry(
						errorMessage,
						new List<string>() { "General", "ConfigurationManager", "Configuration" },
						new Dictionary<string, object>() { { "DependencyRecord", tCorrespondingDependencyRecord }, { "DependencyRecordList", dependencyRecordListCopy } },
						TraceEventType.Error);
					this.Logger.Log(circularDependencyNoMatchingStartRecords);
				}
			}
		}

		// What remains are starts without an end, with the most recent on top. For starts A, B, A
		// and no ends, the stack holds A over B over A.
		return stack;
	}

	/// <summary>
	/// Method to actually check the stack for circular dependencies. The record on top of the stack is taken off, and if the same record
	/// is still further down in the stack, a circular dependency is recorded.
	/// </summary>
	/// <typeparam name="TDependencyRecord">The type of IDependencyRecord that will actually be checked for circular dependencies</typeparam>
	/// <param name="stack">The dependency records in a stack to be checked for circular dependencies</param>
	/// <param name="dependencyRecorder">The IDependencyRecorder to check for circular dependencies</param>
	/// <returns> A boolean indicating whether there was a circular dependency or not</returns>
	private bool CheckStackForCircularDependency<TDependencyRecord>(Stack<TDependencyRecord> stack, IDependencyRecorder dependencyRecorder)
		where TDependencyRecord : class, IDependencyRecord
	{
		// Only the top record is tested, for being started again while an earlier start of the
		// same record is still open. Starts A, B, A give true. Starts A, B give false, since B is
		// not below. An empty stack gives false.
		bool circularDependencyFound = false;

		//When the stack is empty there is no circular dependency
		if (stack.Any())
		{
			//Get the DependencyRecord at the top of the stack
			TDependencyRecord topOfStackDependencyRecord = stack.Pop();

			//If the same record is still in the stack, then a circular dependency was found.
			if (topOfStackDependencyRecord != null && stack.Contains(topOfStackDependencyRecord))
			{
				circularDependencyFound = true;
				// At most one detection is recorded per call. It is written into the recorder
				// passed in, which is also where GetCircularDependencyCausingCommands looks for
				// DependencyDetection records.
				dependencyRecorder.RecordCircularDependencyDetected("A circular dependency has been detected", topOfStackDependencyRecord);
			}
		}

		return circularDependencyFound;
	}
	#endregion Private Instance Methods
}
