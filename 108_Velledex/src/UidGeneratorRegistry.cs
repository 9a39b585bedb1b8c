/*
 * Keeps state writers keyed by each writer's own state key, so callers can fetch one by item name.
 * Registration must happen before lookup, and an unknown name is logged as an error and then
 * thrown.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Logging.Interfaces;


public class UidGeneratorRegistry : IStateWriterLookup {
	private readonly ILogger _logger;
	readonly Dictionary<string, IStateWriter> _uidGenerators = new Dictionary<string, IStateWriter>();

	public UidGeneratorRegistry(ILogger logger) {
		_logger = logger;
	}

	public void RegisterGenerators(IEnumerable<IStateWriter> uidGenerators) {
		foreach (var uidGenerator in uidGenerators) {
			// Dictionary.Add throws on a repeated key, so a duplicate state key stops registration
			// partway and keeps the writers already added.
			_uidGenerators.Add(uidGenerator.GetStateKey(), uidGenerator);
		}
	}

	public IStateWriter GetStateWriter(string itemName) {
		IStateWriter uidGenerator;
		// A missing name is logged before the KeyNotFoundException, so the failure is recorded
		// even if the caller catches the exception.
		if (!_uidGenerators.ContainsKey(itemName)) {
			var errorMsg = "A Resource Item Uid Generator has not been registerd for the ItemName: " + itemName;
			var logEntry = new LogEntry(errorMsg, new List<string>() { "Information Model", "ResourceFiles" }, null, System.Diagnostics.TraceEventType.Error);
			_logger.Log(logEntry);
			throw new KeyNotFoundException(errorMsg);
		}
		uidGenerator = _uidGenerators[itemName];
		return uidGenerator;
	}
}
