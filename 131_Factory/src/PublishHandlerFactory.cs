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
	private readonly Dictionary<Type, Func<IActionInvoker, ISubscriptionManager, IAddressSpace, CallContext, IAttributeUpdater>> publishHandlersCreator;
        
	#region Constructors

	/// <summary>
	/// Initializes a new instance of the <see cref="PublishHandlerFactory" /> class.
	/// </summary>
	/// <param name="logger">Logger instance.</param>
	public PublishHandlerFactory(ILogger logger)
	{
		// Only the handler type registered below can be created; adding a handler type means
		// adding another entry here with the same argument order.
		this.publishHandlersCreator = new Dictionary<Type, Func<IActionInvoker, ISubscriptionManager, IAddressSpace, CallContext, IAttributeUpdater>>();

		// The logger passed to the constructor is captured by the creator, so every handler built
		// by this factory shares that one logger.
		this.publishHandlersCreator.Add(typeof(PublishActivity), (actionInvoker, subscriptionManager, addressSpace, callContext) => 
		{ 
			return new PublishActivity(actionInvoker, subscriptionManager, logger, addressSpace, callContext); 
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
	public IActionInvoker Context { get; set; }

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
	public IAttributeUpdater CreatePublishHandler(Type typeToCreate, CallContext callContext)
	{
		// Context, SubscriptionManager and AddressSpace are read at call time, so a handler
		// receives whatever the properties hold then, including null if they were never set; an
		// unregistered type throws KeyNotFoundException.
		return this.publishHandlersCreator[typeToCreate](this.Context, this.SubscriptionManager, this.AddressSpace, callContext);
	}
	#endregion
}
