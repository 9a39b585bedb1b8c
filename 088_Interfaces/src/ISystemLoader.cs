using System;
using Velledex.CCS.Common.Data;

/// <summary>
/// A false result from RegisterNode means the node was not registered.
/// </summary>
public interface ISystemLoader
{
	bool RegisterNode(SubscriptionSpecifier specifier, Action<SubscriptionSpecifier> callback);

	bool UnregisterSystem(SystemId systemId);
}
