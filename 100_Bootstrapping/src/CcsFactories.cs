/*
 * Builds the client's information-model objects: action information, blocks, device-description
 * templates, functional groups, generic nodes, historic views and image links. Each factory
 * receives its collaborators once through its constructor. Each Create or Get method passes those
 * shared collaborators, together with the per-call node or uid, model context and system id, into
 * one concrete model type. Some factories are handed into what they build: the functional group
 * and generic node factories pass themselves, and the historic view factories pass the block,
 * image and template factories. The generic node and historic view factories also offer a
 * Begin/End pair. In it, the new object initializes itself and an AsyncResult completes with that
 * object, or with null when initialization reports failure; their synchronous methods run the pair
 * back to back.
 */
using System;
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;

	/// <summary>
	/// Produces parameter-based action information; the parameter factory and logger given here are
	/// shared by every object it creates.
	/// </summary>
	public class ActionInformationFactory : IAdditionalActionInformationFactory
	{
        private readonly IParameterFactory paramFactory;
        private readonly ILogger logger;

		public ActionInformationFactory(IParameterFactory paramFactory, ILogger logger) 
		{
			this.paramFactory = paramFactory;
			this.logger = logger;
		}

		public IAdditionalActionInformation CreateAdditionalActionInformation(NodeId actionId, ActionTypeEnum actionType, uint actionNumber, IModelContext context, SystemId systemId) 
		{
			// Every action type yields a ParameterActionInformation; actionType and actionNumber
			// are only forwarded, not inspected here.
			return new ParameterActionInformation(this.paramFactory, actionId, actionType, actionNumber, context, this.logger, systemId);
		}
	}

	/// <summary>
	/// Holds the nine collaborators a Block needs, so that a caller supplies only the node, context
	/// and system id for each block.
	/// </summary>
	public class BlockFactory : IBlockFactory
	{
		private readonly IActivityManager activityManager;

		private readonly ISubscriptionActivityManager subscriptionActivityManager;

		private readonly ILogger logger;
		
		private readonly IParameterFactory parameterFactory;
		
		private readonly ITopLevelFunctionalGroupFactory topLevelFunctionalGroupFactory;
		
		private readonly IActionFactory actionFactory;
				
		private readonly IUnitRelationFactory unitRelationFactory;

		private readonly IRefreshRelationFactory refreshRelationFactory;

		private readonly IDdTemplateFactory ddTemplatefactory;

		public BlockFactory(IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager, ITopLevelFunctionalGroupFactory topLevelFunctionalGroupFactory, IParameterFactory parameterFactory, ILogger logger, IActionFactory actionFactory, IDdTemplateFactory ddTemplatefactory, IUnitRelationFactory unitRelationFactory, IRefreshRelationFactory refreshRelationFactory)
		{
			this.activityManager = activityManager;
			this.subscriptionActivityManager = subscriptionActivityManager;
			this.logger = logger;
			this.parameterFactory = parameterFactory;
			this.topLevelFunctionalGroupFactory = topLevelFunctionalGroupFactory;
			this.actionFactory = actionFactory;
			this.unitRelationFactory = unitRelationFactory;
			this.refreshRelationFactory = refreshRelationFactory;
			this.ddTemplatefactory = ddTemplatefactory;
		}

		public IBlock CreateBlock(Node node, IModelContext context, SystemId systemId)
		{
			// Each block receives the same collaborator instances; only node, context and systemId
			// differ between calls, and a new Block is made every time, with nothing cached.
			return new Block(node, this.activityManager, this.subscriptionActivityManager, this.topLevelFunctionalGroupFactory, this.parameterFactory, this.logger, context, this.actionFactory, this.ddTemplatefactory, this.unitRelationFactory, this.refreshRelationFactory, systemId);
		}
	}

    /// <summary>
    /// Creates template nodes from the three services every factory here stores: activity manager,
    /// subscription activity manager and logger.
    /// </summary>
    public class DdTemplateFactory : IDdTemplateFactory
	{
		private readonly IActivityManager activityManager;

		private readonly ISubscriptionActivityManager subscriptionActivityManager;

		private readonly ILogger logger;

		public DdTemplateFactory(IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager, ILogger logger)
		{
			this.activityManager = activityManager;
			this.subscriptionActivityManager = subscriptionActivityManager;
			this.logger = logger;
		}

		public IDdTemplate CreateDdTemplate(Node node, IModelContext context, SystemId systemId)
		{
			// A new DdTemplateNode is returned on every call, so two calls for the same node give
			// two distinct objects.
			return new DdTemplateNode(node, this.activityManager, this.subscriptionActivityManager, this.logger, context, systemId);
		}
	}

    public class FunctionalGroupFactory : IFunctionalGroupFactory   
    {
		private readonly IActivityManager activityManager;

		private readonly ISubscriptionActivityManager subscriptionActivityManager;

		private readonly ILogger logger;

		/// <summary>
		/// Constructor for FunctionalGroupFactory
		/// </summary>
		/// <param name="activityManager"></param>
		/// <param name="subscriptionActivityManager"></param>
		/// <param name="logger"></param>
		public FunctionalGroupFactory(IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager, ILogger logger)
		{
			this.activityManager = activityManager;
			this.subscriptionActivityManager = subscriptionActivityManager;
			this.logger = logger;
		}

		/// <summary>
		/// Create Functional Group instance from node
		/// </summary>
		/// <param name="node">FunctionalGroup node</param>
		/// <param name="context">model context</param>
		/// <param name="systemId">system id</param>
		/// <returns>Instance of IFunctionalGroup interface</returns>	
		public IFunctionalGroup CreateFunctionalGroup(Node node, IModelContext context, SystemId systemId)
		{
           // Passing this as the second argument gives each FunctionalGroupNode a reference to the
           // factory that created it.
           return new FunctionalGroupNode(node, this, this.activityManager, this.subscriptionActivityManager, this.logger, context, systemId);			
		}	    
    }

	/// <summary>
	/// Provides generic nodes in two ways: wrapped around an existing Node, or built from a root
	/// block uid and initialized asynchronously.
	/// </summary>
	public class GenericNodeFactory : IGenericNodeProvider
	{
		private readonly IActivityManager activityManager;

		private readonly ISubscriptionActivityManager subscriptionActivityManager;

		private readonly ILogger logger;


		/// <summary>
		/// Constructor for GenericNodeFactory
		/// </summary>
		/// <param name="activityManager"></param>
		/// <param name="subscriptionActivityManager"></param>
		/// <param name="logger"></param>
		public GenericNodeFactory(IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager, ILogger logger)
		{
			this.activityManager = activityManager;
			this.subscriptionActivityManager = subscriptionActivityManager;
			this.logger = logger;
		}

		/// <summary>
		/// Create GenericNode instance from node
		/// </summary>
		/// <param name="node">GenericNode node</param>
		/// <param name="context">model context</param>
		/// <param name="systemId">system id</param>
		/// <returns>Instance of IGenericNode interface</returns>
		public IGenericNode GetGenericNode(Node node, IModelContext context, SystemId systemId)
		{
			// No initialization is started on this path, unlike the uid-based path below.
			return new GenericNodeModel(node, this, this.activityManager, this.subscriptionActivityManager, this.logger, context, systemId);
		}

		/// <summary>
		/// Create GenericNode instance from root block Uid
		/// </summary>
		/// <param name="rootBlockUid">Root Block Uid (Resource Block)</param>
		/// <param name="context">model context</param>
		/// <param name="systemId">system id</param>
		/// <returns>Instance of IGenericNode interface</returns>
		public IGenericNode GetGenericNodeByPath(string rootBlockUid, IModelContext context, SystemId systemId)
		{ 		   
		   // Synchronous form: starts the asynchronous path with a no-op callback and null state,
		   // because the caller takes the result from the handle rather than from a notification.
		   var handle = this.BeginGetGenericNode(rootBlockUid, context, systemId, ar => { }, null);
		   // Returns whatever EndInvoke yields; when initialization fails, that is null rather
		   // than an exception raised in this method.
		   return this.EndGetGenericNode(handle);
		}

		/// <summary>
		/// Begins the create generic node.
		/// </summary>
		/// <param name="rootBlockUid">The root block uid.</param>
		/// <param name="context">The context.</param>
		/// <param name="systemId">The system identifier.</param>
		/// <param name="callback">Optional async callback.</param>
		/// <param name="state">Optional async cllback userState.</param>
		/// <returns>IAsyncResult</returns>
		public IAsyncResult BeginGetGenericNode(string rootBlockUid, IModelContext context, SystemId systemId, AsyncCallback callback, object state)
		{
			// The caller's callback and state belong to this outer AsyncResult; the node's own
			// initialization gets a separate state object, the tuple below.
			var asyncResult = new AsyncResult<IGenericNode>(callback, state);

			// Built from the uid rather than from a Node; its initialization is started on the
			// next line.
			IGenericNode node = new GenericNodeModel(rootBlockUid, this, this.activityManager, this.subscriptionActivityManager, this.logger, context, systemId);
			// CreateGenericNodeCompleted is one instance method shared by all requests, so the
			// tuple carries both the new node and the outer AsyncResult to tell it which request
			// finished.
			node.BeginInitialize(this.CreateGenericNodeCompleted, new Tuple<IGenericNode, AsyncResult<IGenericNode>>(node, asyncResult));
			// The handle is returned right after initialization is started; the node is obtained
			// through EndGetGenericNode.
			return asyncResult;
		}

		/// <summary>
		/// Create generic node complete method called when finished asynchronously.
		/// </summary>
		/// <param name="result"></param>
		private void CreateGenericNodeCompleted(IAsyncResult result)
		{
			// The cast relies on the IAsyncResult given to this callback carrying, as AsyncState,
			// the tuple that was passed to BeginInitialize.
			var data = (Tuple<IGenericNode, AsyncResult<IGenericNode>>) result.AsyncState;
			// EndInitialize is called with the same result to finish the node's own operation, and
			// its boolean decides which outcome the outer operation gets.
			if (data.Item1.EndInitialize(result))
			{
				data.Item2.SetAsCompleted(data.Item1, null, false);
				return;
			}

			// On failure the outer operation still completes, but with a null node, so End returns
			// null instead of a node.
			data.Item2.SetAsCompleted(null, null, false);
		}

		/// <summary>
		/// Ends the create generic node.
		/// </summary>
		/// <param name="result">The result.</param>
		/// <returns>IGenericNode</returns>
		public IGenericNode EndGetGenericNode(IAsyncResult result)
		{			
		   // The cast throws InvalidCastException unless result is the handle returned by
		   // BeginGetGenericNode.
		   return ((AsyncResult<IGenericNode>)result).EndInvoke();
		}
	}

	/// <summary>
	/// Follows the same Begin/End pattern as GenericNodeFactory, producing historic edit views from
	/// a uid; all thirteen stored collaborators are forwarded to each view.
	/// </summary>
	public class HistoricEditViewFactory : IHistoricEditViewProvider
	{
        private readonly IActivityManager activityManager;
		
		private readonly ITopLevelFunctionalGroupFactory topLevelFunctionalGroupFactory;

		private readonly IParameterFactory parameterFactory;

		private readonly ILogger logger;

		private readonly ISubscriptionActivityManager subscriptionActivityManager;
		
		private readonly IBlockFactory blockFactory;

		private readonly IBaseTFactory baseTFactory;

	    private readonly IUidResultConverter uidResultConverter;
		
		private readonly IActionFactory actionFactory;

		private readonly IImageFactory imageFactory;

		private readonly IUnitRelationFactory unitRelationFactory;

		private readonly IRefreshRelationFactory refreshRelationFactory;

		private readonly IDdTemplateFactory ddTemplateFactory;

		public HistoricEditViewFactory(IActivityManager activityManager, ITopLevelFunctionalGroupFactory topLevelFunctionalGroupFactory, IParameterFactory parameterFactory, IBlockFactory blockFactory, ILogger logger, ISubscriptionActivityManager subscriptionActivityManager, IBaseTFactory baseTFactory, IUidResultConverter uidResultConverter, IImageFactory imageFactory, IActionFactory actionFactory, IDdTemplateFactory ddTemplateFactory, IUnitRelationFactory unitRelationFactory, IRefreshRelationFactory refreshRelationFactory) 
		{
            this.activityManager = activityManager;
			this.topLevelFunctionalGroupFactory = topLevelFunctionalGroupFactory;
			this.parameterFactory = parameterFactory;
			this.logger = logger;
			this.subscriptionActivityManager = subscriptionActivityManager;
			this.blockFactory = blockFactory;
			this.baseTFactory = baseTFactory;
			this.uidResultConverter = uidResultConverter;
			this.actionFactory = actionFactory;
			this.imageFactory = imageFactory;
			this.unitRelationFactory = unitRelationFactory;
			this.refreshRelationFactory = refreshRelationFactory;
			this.ddTemplateFactory = ddTemplateFactory;
		}

		public IHistoricEditView GetHistoricEditView(string uid, IModelContext context, SystemId systemId)
		{
			// Blocking form: a no-op callback and null state, then End on the handle that Begin
			// returned.
			var handle = this.BeginGetHistoricEditView(uid, context, systemId, ar => { }, null);
			return this.EndGetHistoricEditView(handle);
		}

		public IAsyncResult BeginGetHistoricEditView(string uid, IModelContext context, SystemId systemId, AsyncCallback callback, object state)
		{
			var asyncResult = new AsyncResult<IHistoricEditView>(callback, state);

			// Every stored collaborator plus uid, context and systemId goes to HistoricEditView in
			// that constructor's own order, which differs from the parameter order of this
			// factory's constructor.
			IHistoricEditView historicEditView = new HistoricEditView(uid, this.activityManager, this.topLevelFunctionalGroupFactory, this.parameterFactory, this.blockFactory, this.logger, this.subscriptionActivityManager, context, this.baseTFactory, this.uidResultConverter, this.imageFactory, this.actionFactory,
				this.ddTemplateFactory, this.unitRelationFactory, this.refreshRelationFactory, systemId);
			// As in GenericNodeFactory, the tuple pairs the view with the outer AsyncResult so the
			// shared completion method can finish the right request.
			historicEditView.BeginInitialize(this.CreateHistoricEditViewCompleted, new Tuple<IHistoricEditView, AsyncResult<IHistoricEditView>>(historicEditView, asyncResult));
			return asyncResult;
		}

		private void CreateHistoricEditViewCompleted(IAsyncResult result)
		{
			// The cast assumes BeginInitialize hands its state object back unchanged as
			// AsyncState.
			var data = (Tuple<IHistoricEditView, AsyncResult<IHistoricEditView>>) result.AsyncState;
			if (data.Item1.EndInitialize(result))
			{
				data.Item2.SetAsCompleted(data.Item1, null, false);
				return;
			}
			// When EndInitialize returns false, the outer operation completes with a null view
			// rather than with an exception.
			data.Item2.SetAsCompleted(null, null, false);

		}

		public IHistoricEditView EndGetHistoricEditView(IAsyncResult result)
		{
			// Only a handle produced by BeginGetHistoricEditView can be cast here.
			return ((AsyncResult<IHistoricEditView>)result).EndInvoke();
		}

	}

	/// <summary>
	/// Mirrors HistoricEditViewFactory field for field, but the object it builds behind
	/// IHistoricView is a HistoricTransferView.
	/// </summary>
	public class HistoricViewFactory : IHistoricViewProvider
	{
		private readonly IActivityManager activityManager;

		private readonly ITopLevelFunctionalGroupFactory topLevelFunctionalGroupFactory;

		private readonly IParameterFactory parameterFactory;

		private readonly ILogger logger;

		private readonly ISubscriptionActivityManager subscriptionActivityManager;

		private readonly IBlockFactory blockFactory;

		private readonly IBaseTFactory baseTFactory;
		
		private readonly IUidResultConverter uidResultConverter;

		private readonly IImageFactory imageFactory;

		private readonly IActionFactory actionFactory;

		private readonly IUnitRelationFactory unitRelationFactory;

		private readonly IRefreshRelationFactory refreshRelationFactory;

		private readonly IDdTemplateFactory ddTemplateFactory;

		public HistoricViewFactory(IActivityManager activityManager, ITopLevelFunctionalGroupFactory topLevelFunctionalGroupFactory, IParameterFactory parameterFactory, IBlockFactory blockFactory, ILogger logger, ISubscriptionActivityManager subscriptionActivityManager, IBaseTFactory baseTFactory, IUidResultConverter uidResultConverter, IImageFactory imageFactory, IActionFactory actionFactory, IDdTemplateFactory ddTemplateFactory, IUnitRelationFactory unitRelationFactory, IRefreshRelationFactory refreshRelationFactory)
		{
			this.activityManager = activityManager;
			this.topLevelFunctionalGroupFactory = topLevelFunctionalGroupFactory;
			this.parameterFactory = parameterFactory;
			this.logger = logger;
			this.subscriptionActivityManager = subscriptionActivityManager;
			this.blockFactory = blockFactory;
			this.baseTFactory = baseTFactory;
			this.uidResultConverter = uidResultConverter;
			this.imageFactory = imageFactory;
			this.actionFactory = actionFactory;
			this.unitRelationFactory = unitRelationFactory;
			this.refreshRelationFactory = refreshRelationFactory;
			this.ddTemplateFactory = ddTemplateFactory;
		}
		public IHistoricView GetHistoricView(string uid, IModelContext context, SystemId systemId)
		{
			// Blocking form of the Begin/End pair below, with a no-op callback and null state.
			var handle = this.BeginGetHistoricView(uid, context, systemId, ar => { }, null);
			return this.EndGetHistoricView(handle);
		}
		
		public IAsyncResult BeginGetHistoricView(string uid, IModelContext context, SystemId systemId, AsyncCallback callback, object state)
		{
			var asyncResult = new AsyncResult<IHistoricView>(callback, state);

			// Apart from the concrete type, the arguments match those the edit-view factory
			// passes.
			IHistoricView historicView = new HistoricTransferView(uid, this.activityManager, this.topLevelFunctionalGroupFactory, this.parameterFactory, this.blockFactory, this.logger, this.subscriptionActivityManager, context, this.baseTFactory, this.uidResultConverter, this.imageFactory, this.actionFactory, this.ddTemplateFactory, this.unitRelationFactory, this.refreshRelationFactory, systemId);
			// The tuple lets the shared completion method reach both this view and the AsyncResult
			// the caller is holding.
			historicView.BeginInitialize(this.CreateHistoricViewCompleted, new Tuple<IHistoricView, AsyncResult<IHistoricView>>(historicView, asyncResult));
			return asyncResult;
		}
		private void CreateHistoricViewCompleted(IAsyncResult result)
		{
			// The cast depends on BeginInitialize passing this tuple through as AsyncState.
			var data = (Tuple<IHistoricView, AsyncResult<IHistoricView>>)result.AsyncState;
			if (data.Item1.EndInitialize(result))
			{
				data.Item2.SetAsCompleted(data.Item1, null, false);
				return;
			}
			// Failed initialization still completes the operation, with a null view.
			data.Item2.SetAsCompleted(null, null, false);

		}

		public IHistoricView EndGetHistoricView(IAsyncResult result)
		{
			// Only a handle produced by BeginGetHistoricView can be cast here.
			return ((AsyncResult<IHistoricView>)result).EndInvoke();
		}

	}

	/// <summary>
	/// Builds image link nodes; besides the three common services, it needs the uid result
	/// converter and the base factory.
	/// </summary>
	public class ImageFactory : IImageFactory
	{
		private readonly IActivityManager activityManager;

		private readonly ISubscriptionActivityManager subscriptionActivityManager;

		private readonly ILogger logger;

		private readonly IUidResultConverter uidResultConverter;
		
		private readonly IBaseTFactory baseTFactory;

		public ImageFactory(IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager, ILogger logger, IUidResultConverter uidResultConverter, IBaseTFactory baseTFactory)
		{
			this.activityManager = activityManager;
			this.subscriptionActivityManager = subscriptionActivityManager;
			this.logger = logger;
			this.uidResultConverter = uidResultConverter;
			this.baseTFactory = baseTFactory;
		}

		public IImage CreateImage(Node node, IModelContext context, SystemId systemId)
		{
			// Only node.NodeId is passed on, so no other part of the Node is used, and a null node
			// throws NullReferenceException here.
			return new ImageLinkNode(node.NodeId, this.activityManager, this.subscriptionActivityManager, this.logger, context, this.uidResultConverter, this.baseTFactory, systemId);
		}
	}
