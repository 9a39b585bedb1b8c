using System;
using System.Collections.Generic;

using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Framework.Core.Subscription;

/// <summary>
/// Represents the factory that dynamically create publish handler.
/// </summary>
public class PublishHandlerFactory : IPublishHandlerFactory
{
	/// <summary>
	/// Holds the creator lambda for each publish handler type.
	/// </summary>
	private readonly Dictionary<Type, Func<PublishContext, ISubscriptionManager, IAddressSpace, CallContext, IPublishHandler>> publishHandlersCreator;
        
	#region Constructors

	/// <summary>
	/// Initializes a new instance of the <see cref="PublishHandlerFactory" /> class.
	/// </summary>
	/// <param name="logger">Logger instance.</param>
	public PublishHandlerFactory(ILogger logger)
	{
		// Only the two handler types registered below can be created; adding a handler type means
		// adding another entry here with the same argument order.
		this.publishHandlersCreator = new Dictionary<Type, Func<PublishContext, ISubscriptionManager, IAddressSpace, CallContext, IPublishHandler>>();

		// The logger passed to the constructor is captured by each creator, so every handler built
		// by this factory shares that one logger.
		this.publishHandlersCreator.Add(typeof(SubscriptionPublishHandler), (context, subscriptionManager, addressSpace, callContext) => 
		{ 
			return new SubscriptionPublishHandler(context, subscriptionManager, logger, addressSpace, callContext); 
		});

		this.publishHandlersCreator.Add(typeof(PublishAcknowledgeHandler), (context, subscriptionManager, addressSpace, callContext) =>
		{
			return new PublishAcknowledgeHandler(context, subscriptionManager, logger, addressSpace, callContext);
		});
	}
	#endregion

	#region Properties

	/// <summary>
	/// Gets or sets the publish context.
	/// </summary>
	/// <value>
	/// The publish context.
	/// </value>
	public PublishContext Context { get; set; }

	/// <summary>
	/// Gets or sets the address space.
	/// </summary>
	/// <value>
	/// The address space.
	/// </value>
	public IAddressSpace AddressSpace { get; set; }

	/// <summary>
	/// Gets or sets the subscription manager.
	/// </summary>
	/// <value>
	/// The subscription manager.
	/// </value>
	public ISubscriptionManager SubscriptionManager { get; set; }

	#endregion

	#region IPublishHandlerFactory Implementation

	/// <summary>
	/// Creates a publish handler instance for the given type, linked with the publish context,
	/// subscription manager and address space.
	/// </summary>
	/// <param name="typeToCreate">Type of the publish handler that is to be created.</param>
	/// <param name="callContext">The call context.</param>
	/// <returns>
	/// Instance of the publish handler corresponding to the given type.
	/// </returns>
	public IPublishHandler CreateHandler(Type typeToCreate, CallContext callContext)
	{
		// Context, SubscriptionManager and AddressSpace are read at call time, so a handler
		// receives whatever the properties hold then, including null if they were never set; an
		// unregistered type throws KeyNotFoundException.
		return this.publishHandlersCreator[typeToCreate](this.Context, this.SubscriptionManager, this.AddressSpace, callContext);
	}
	#endregion
}
