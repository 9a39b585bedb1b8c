/*
 * Bundles what one publishing subscription needs: the reference node, an enabled flag, a
 * subscription id, the publishing target, caller data and the call context. It is the setup that
 * SubscribeMarked and SubscribeModified take, and the type their callbacks receive.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

public class ConfigurationPublishingSetup:ISpecifier
{
	/// <summary>
	/// Set only in the constructor and exposed read-only, so unlike the other members the call
	/// context cannot be replaced after construction.
	/// </summary>
	private readonly CallContext context;

	public CallContext Context
	{
		get
		{
			return context;
		}
	}

	public IConfigurationReferenceNode ReferenceNode { get; set; }

	public bool IsEnabled { get; set; }

	public SubscriptionId SubscriptionId { get; set; }

	public IConfigurationPublishing Publishing { get; set; }

	/// <summary>
	/// Opaque caller data; nothing in this class reads it.
	/// </summary>
	public object Tag { get; set; }

	public ConfigurationPublishingSetup(IConfigurationReferenceNode referenceNode, bool isEnabled, SubscriptionId subscriptionId, IConfigurationPublishing publishing, object tag, CallContext callContext)
	{
		context = callContext;
		ReferenceNode = referenceNode;
		SubscriptionId = subscriptionId;
		Publishing = publishing;
		Tag = tag;
		IsEnabled = isEnabled;
	}
}
