using System;
using Velledex.CCS.Common.Data;

/// <summary>
/// A false result from TryStartLoad means the load was not started.
/// </summary>
public interface ISystemLoader
{
	bool TryStartLoad(SubscriptionSpecifier specifier, Action<SubscriptionSpecifier> callback);

	bool IsSystemAvailable(SystemId systemId);
}
