using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Models;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.TransferConfig;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Common.Async;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Logging.Interfaces;
using TargetFilter = Velledex.CCS.InformationModel.BrowseFiltering.TargetFilter;
using Velledex.CCS.Common.Status;


namespace Velledex.CCS.Client.Implementation
{
    /// <summary>
    /// Base View class
    /// </summary>
    public abstract class View : BaseNode, Velledex.CCS.Client.Interfaces.IView, IPublishing<PublishResult, SubscriptionGoneResult>, ITransferableView
    {
        protected readonly IParameterFactory ParameterFactory;
        private readonly IBlockFactory mBlockFactory;
        private readonly ClientModelBrowser mGetAllChildrenWorker;
        private readonly IUidResultConverter mUidResultConverter;
        private readonly IBaseTFactory mBaseTFactory;
        private readonly IImageFactory mImageFactory;
        protected SubscriptionHandler Subscriptions;

        /// <summary>
        /// Returns the end point describing the source of a configuration transfer.
        /// </summary>
        /// <returns>The source end point</returns>
        protected abstract TransferConfigEndPoint GetSourceTransferConfigEndPoint();

        #region Constructors

        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="name">The initial name</param>
        /// <param name="activityManager">The Activity Manager for this model byject</param>
        /// <param name="topLevelFunctionalGroupFactory">The Factory responsible for creating TopLevelFunctionalGroup objects</param>
        /// <param name="parameterFactory">The Factory responsible for creating Parameter objects</param>
        /// <param name="blockFactory">The Factory responsible for creating Block objects</param>
        /// <param name="logger">The logging object for logging errors</param>
        /// <param name="subscriptionActivityManager">The Subscription Activity Manager</param>
        /// <param name="modelContext">The model context for this model object</param>
        /// <param name="baseTFactory">The Factory responsible for creating BaseT objects</param>
        /// <param name="uidResultConverter">The object responsible for converting the outputs from BaseT.BindCall() for requests applying to BaseT data accesses.</param>
        /// <param name="imageFactory">The Factory responsible for creating IImage objects</param>
        /// <param name="actionFactory">The Factory responsible for creating Action objects</param>
        /// <param name="ddTemplateFactory">The Factory responsible for creating DdTemplate objects</param>
        /// <param name="unitRelationFactory">The Factory responsible for creating UnitRelation objects</param>
        /// <param name="refreshRelationFactory">The Factory responsible for creating RefreshRelation objects</param>
        /// <param name="systemId">The SystemId</param>
        public View(
            string name,
            IActivityManager activityManager,
            ITopLevelFunctionalGroupFactory topLevelFunctionalGroupFactory,
            IParameterFactory parameterFactory,
            IBlockFactory blockFactory,
            ILogger logger,
            ISubscriptionActivityManager subscriptionActivityManager,
            IModelContext modelContext,
            IBaseTFactory baseTFactory,
            IUidResultConverter uidResultConverter,
            IImageFactory imageFactory,
            IActionFactory actionFactory,
            IDdTemplateFactory ddTemplateFactory,
            IUnitRelationFactory unitRelationFactory,
            IRefreshRelationFactory refreshRelationFactory,
            SystemId systemId)
            : base(name, activityManager, subscriptionActivityManager, logger, modelContext, systemId)
        {

            // Only these factories are checked here. actionFactory, ddTemplateFactory,
            // unitRelationFactory and refreshRelationFactory are passed on to ClientModelBrowser
            // without a check in this constructor.
            if (topLevelFunctionalGroupFactory == null)
            {
                throw new ArgumentNullException("topLevelFunctionalGroupFactory", "topLevelFunctionalGroupFactory cannot be null.");
            }
            if (parameterFactory == null)
            {
                // The parameter name reported in the exception is "inputParameterFactory", not the
                // constructor's actual argument name.
                throw new ArgumentNullException("inputParameterFactory", "inputParameterFactory cannot be null.");
            }
            if (blockFactory == null)
            {
                throw new ArgumentNullException("blockFactory", "blockFactory cannot be null.");
            }
            if (baseTFactory == null)
            {
                throw new ArgumentNullException("baseTFactory", "Must provide a valid baseTFactory");
            }
            if (uidResultConverter == null)
            {
                throw new ArgumentNullException("uidResultConverter", "Must provide a valid uidResultConverter");
            }
            if (imageFactory == null)
            {
                throw new ArgumentNullException("imageFactory", "Must provide a valid imageFactory");
            }

            this.mUidResultConverter = uidResultConverter;
            this.mBaseTFactory = baseTFactory;
            this.ParameterFactory = parameterFactory;
            this.mBlockFactory = blockFactory;
            this.mImageFactory = imageFactory;
            this.mGetAllChildrenWorker = new ClientModelBrowser(topLevelFunctionalGroupFactory, parameterFactory, logger, modelContext, this, actionFactory, ddTemplateFactory, unitRelationFactory, refreshRelationFactory, systemId);
        }

        #endregion Constructors

        #region Base Class overrides

        /// <summary>
        /// Subscriptions is created here rather than in the constructor, so it stays null until
        /// initialization has run. Subscribe, Publish and NotifySubscriptionGone all dereference
        /// it.
        /// </summary>
        protected override void OnInitialized()
        {
            // This view acts as both the publishing target and the owner of the handler.
            Subscriptions = new SubscriptionHandler(this, this, Logger);
        }

        #endregion

        #region INodeWithChildren interface
        #region IModel interface

        /// <summary>
        /// Returns the TopLevelFunctionalGroup associated with this object.
        /// </summary>
        /// <returns>a list of TopLevelFunctionalGroup objects</returns>
        public virtual ResultList<ITopLevelFunctionalGroup> GetTopLevelFunctionalGroups()
        {
            return mGetAllChildrenWorker.GetTopLevelFunctionalGroups();
        }

        /// <summary>
        /// Returns a list of parameters associated with this object.
        /// </summary>
        /// <returns>a list of Parameter objects</returns>
        public ResultList<IParameter> GetAllParameters()
        {
            return mGetAllChildrenWorker.GetParameters();
        }

        public ResultList<IParameter> GetParameters(IEnumerable<string> pathList)
        {
            return mGetAllChildrenWorker.GetParametersByPaths(pathList);
        }

        public SingleResult<IParameter> GetParameter(string path)
        {
            return mGetAllChildrenWorker.GetParameterByPath(path);
        }

        /// <summary>
        /// Returns a parameter referenced by a reference identifier.
        /// </summary>
        /// <param name="referenceIdentifier"></param>
        /// <returns></returns>
        public SingleResult<IParameter> GetParameterByRefId(IdedValueItemReferenceIdentifier referenceIdentifier)
        {
            return mGetAllChildrenWorker.GetParameter(referenceIdentifier);
        }

        /// <summary>
        /// An Activity Manager interface method to get an parameter node from the referencing id
        /// </summary>
        /// <param name="refId">The reference id used to retrieve the node</param>
        /// <param name="blockNodeId">The node id of the block containing the parameter. NodeId.Empty
        /// to retrieve a View parameter</param>
        /// <returns></returns>
        public SingleResult<Node> ReadParameterNode(NodeId blockNodeId, IdedValueItemReferenceIdentifier refId)
        {
            #region Call AM - InputArgumentsInitialized

            //Create the specifier
            List<string> returnPropertyNames = new List<string>() { "NodeId" };
            // Only the NodeId property is requested, which keeps the returned Node minimal.
            ReadParameterByRefIdSpecifier specifier = new ReadParameterByRefIdSpecifier(blockNodeId, refId, returnPropertyNames, this.CreateCallContext(), Id);

            SingleResult<Node> result;

            //Call the AM to get parameter
            IAsyncResult ar = activityManager.BeginReadParameterFromRefId(specifier, delegate { }, null);
            // End blocks until the read completes, which makes this method synchronous. The empty
            // callback exists only because Begin requires one.
            ReadResult readResult = activityManager.EndReadParameterFromRefId(ar);

            //Unpack the result
            if (readResult.Status.IsSuccessful)
            {
                result = new SingleResult<Node>(readResult.Node);
            }
            else
            {
                result = new SingleResult<Node>(readResult.Status, ClientStatus.FailedToReadParameterFromRefId);
            }
            return result;

            #endregion Call AM - InputArgumentsInitialized
        }

        public ResultList<IParameter> GetAllCriticalParameters()
        {
            //Create a filter and initialise a client view item from it.

            TargetFilter variableListFilter = new TargetFilter(new VariableAliasType());

            // Critical parameters are alias nodes under "CriticalParameterSet". Each alias is
            // turned into the real parameter it points to, not into the alias node itself.
            return BrowseNodesAt<IParameter>(variableListFilter, _CreateCriticalParameter, "CriticalParameterSet");
        }

        /// <summary>
        /// Creates the parameter that a critical parameter alias node refers to.
        /// </summary>
        /// <param name="node">The alias node</param>
        /// <param name="modelContext">The model context</param>
        /// <param name="systemId">The SystemId</param>
        /// <returns>The referenced parameter</returns>
        private IParameter _CreateCriticalParameter(Node node, IModelContext modelContext, SystemId systemId)
        {
            IParameter parameter = null;

            SingleResult<AttributeValue> relativePathResult = ReadAttribute("RelativeBrowsePath", node.NodeId, "/");
            if (!relativePathResult.Status.IsSuccessful)
            {
                throw new StatusException(relativePathResult.Status);
            }

            string relativeBrowsePath = relativePathResult.Data.Value as string;
            if (string.IsNullOrEmpty(relativeBrowsePath))
            {
                throw new StatusException(new Velledex.CCS.Common.Status.Status(ClientStatus.FailedToGetRelativeBrowsePath, StatusType.Error, false));
            }

            // The relative path is appended to "ParameterSet" with no separator added, so it must
            // begin with one, for example "/Block1/Temp". The lookup starts from this view's
            // NodeId.
            string parameterBrowsePath = "ParameterSet" + relativeBrowsePath;
            SingleResult<Node> nodeResult = ReadNode(NodeId, parameterBrowsePath);
            if (!nodeResult.Status.IsSuccessful)
            {
                throw new StatusException(nodeResult.Status);
            }

            parameter = ParameterFactory.CreateParameter(nodeResult.Data, modelContext, systemId);
            return parameter;
        }

        /// <summary>
        /// Returns a list of Block objects
        /// </summary>
        /// <returns>a list of Block objects</returns>
        public ResultList<IBlock> GetBlocks()
        {
            return BrowseNodesAt<IBlock>(new TargetFilter(new BlockType()), mBlockFactory.CreateBlock, "Blocks");
        }

        /// <summary>
        /// Returns the variable list(s) modified by the last write parameter operation.
        /// </summary>
        /// <returns>The variable list(s) modified by the last write parameter operation.</returns>
        public ResultList<IParameter> GetModifiedVariableList()
        {
            SingleResult<AttributeValue> attributeResult = GetAttribute("ModifiedVariableList");
            if (attributeResult.Status.IsSuccessful)
            {
                // The attribute value is cast directly, so a value of any other type throws
                // InvalidCastException instead of producing a failed result.
                return _GetModifiedVariableList((ModifiedVariableList)attributeResult.Data.Value);
            }
            else
            {
                ResultList<IParameter> result = new ResultList<IParameter>();
                result.SetStatusFailure(attributeResult.Status, ClientStatus.ModifiedVariableListFailed);
                return result;
            }
        }

        private ResultList<IParameter> _GetModifiedVariableList(ModifiedVariableList modifiedVariableList)
        {
            ResultList<IParameter> retVal = new ResultList<IParameter>();

            //Get the ModifiedVariableList and break it into browsepaths
            foreach (string modifiedVariableBrowsePath in modifiedVariableList.ModifiedVariableBrowsePaths)
            {
                //The ModifiedVariableBrowsePaths are relative, so get the nodeid from relative path
                SingleResult<IParameter> modifiedVariableResult = ReadNodeAs<IParameter, VariableType>(ParameterFactory.CreateParameter, activityManager.RootNodeId, modifiedVariableBrowsePath);

                //Add it to the list
                retVal.AddSingleResult(modifiedVariableResult);
            }

            return retVal;
        }

        /// <summary>
        /// Subscribe to the ModifiedVariableList defined in the IView interface to be notified when fired by the underlying hardware.
        /// <param name="hostCallback">The callback to be invoked when the list is modified. The parameter will be of type PublishResult</param>
        /// <param name="hostState">The <see cref="System.Object"/> The informational value for this subscription.</param>
        /// <see cref="IActivityManager">
        /// <returns>The <see cref="SubscriptionId"/> object containing the <see cref="SubscriptionId"/> if the operation is successful, and
        /// otherwise containing details of the error.</returns>
        public SingleResult<SubscriptionId> SubscribeToModifiedVariableList(IPublishing<PublishModifiedVariableListResult, SubscribeToModelGoneResult> hostCallback, Object hostState)
        {
            // hostState may be null. Only the callback is required.
            if (hostCallback == null)
            {
                throw new ArgumentNullException("hostCallback", "hostCallback cannot be null");
            }

            return Subscriptions.Subscribe<PublishModifiedVariableListResult>("ModifiedVariableList", hostCallback, hostState);
        }

        /// <summary>
        /// This gets called when the subscription has fired and the publishModifiedVariableList() has been called in the callback object you supplied.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private PublishModifiedVariableListResult _GetValue(Object value)
        {
            ModifiedVariableList modifiedVariableList = (ModifiedVariableList)value;

            PublishModifiedVariableListResult retVal = new PublishModifiedVariableListResult() { Timestamp = DateTime.UtcNow };

            ResultList<IParameter> variableList = _GetModifiedVariableList(modifiedVariableList);
            retVal.ParameterResultList = variableList;

            return retVal;
        }

        /// <summary>
        /// This method will get called when the model subscription has received a publish.  Call one of the PublishObject methods
        /// to inform connected subscribers of this particular monitored item value change.
        /// </summary>
        /// <param name="publishResult">The publish result.</param>
        public virtual void Publish(PublishResult publishResult)
        {
            if (publishResult == null)
            {
                throw new ArgumentNullException("publishResult", "Must provide a valid publishResult");
            }

            Subscriptions.Publish(publishResult, _GetValue);
        }

        /// <summary>
        /// This method will get called when the subscription has been lost.  Inform
        /// any registered callbacks that data  is now stale by calling the Velledex.CCS.Client.Interfaces.IPublishing.NotifySubscriptionGone.
        /// </summary>
        /// <param name="subGoneResult">The reason for the Subscription being lost. This object may be used rather than a callback on
        /// validitychange since the subscription can be dropped when the connection to the server does.
        /// This callback can be used as an alomst instant Notification of Subscription
        /// being lost.  Please make sure  DateTime is in UTC </param>
        public virtual void NotifySubscriptionGone(SubscriptionGoneResult subGoneResult)
        {
            Subscriptions.NotifySubscriptionGone<PublishModifiedVariableListResult>(subGoneResult);
        }

        #endregion IModel inteface

        /// <summary>
        /// Returns an UIDbase object based on the passed in bookmark.
        /// </summary>
        /// This bookmark string gets returned during MethodExecuteResult.BookmarkValue fields during MethodExecute.Start instancehanges
        /// that the method recorded during the method execution.
        /// Passed in bookmark string used by Method DD code to do api method recoring for fetching an item.
        /// <param name="bookmark">Id of bookmark to retrieve from the AM.  Usually created through recording phase of an API Method.</param>
        /// <returns>IUidBase object.</returns>
        public SingleResult<IUidBase> GetModelFromBookmark(string bookmark)
        {
            string browsePath = null;

            GetBookmarkSpecifier getBookmarkSpecifier = null;

            GetBookmarkResult bookMarkResult = null;
            bool resultAvailable = false;
            string baseTXML = null;
            SingleResult<IUidBase> result = null;

            if (string.IsNullOrEmpty(bookmark))
                throw new ArgumentNullException("bookmark", "bookmark cannot be null or empty.");

            // The root prefix is removed because the specifier pairs this relative path with
            // RootNodeId. A trailing slash is ensured so that appending "BookmarkSet" yields a
            // path segment rather than a suffix of the last name.
            browsePath = StripRootPrefix(BrowsePath);
            if (!browsePath.EndsWith("/"))
            {
                browsePath += "/";
            }
            // The browsepath ends with a '/' so we place 'BookmarkSet' at the end to make it a complete browsepath.
            browsePath += "BookmarkSet";

            getBookmarkSpecifier = new GetBookmarkSpecifier(activityManager.RootNodeId, browsePath, bookmark, this.CreateCallContext(), Id);
            // This flag is set before the call and cleared only in the catch blocks. When it is
            // false, result already holds the failure built there and is returned without touching
            // bookMarkResult.
            resultAvailable = true;

            try
            {
                IAsyncResult ar = activityManager.BeginGetBookmark(getBookmarkSpecifier, delegate { }, null);
                bookMarkResult = activityManager.EndGetBookmark(ar);
            }
            catch (Exception ex)
            {
                LogEntry logEntry;
                if (ex is StatusException)
                {
                    logEntry = new LogEntry(
                        "A StatusException occurred when calling GetBookmark on the Activity Manager.",
                        new List<string>(new string[] { "General", "Client" }),
                        new Dictionary<string, object>() {
                            { "StatusException", ex as StatusException },
                            { "Bookmark string", bookmark },
                            { "BrowsePath", BrowsePath }
                        },
                        System.Diagnostics.TraceEventType.Error);

                    Logger.Log(logEntry);
                    result = new SingleResult<IUidBase>((ex as StatusException).Status, ClientStatus.FailedToResolveBookmark);
                    // A StatusException keeps its own status as the inner cause of the
                    // FailedToResolveBookmark result.
                    resultAvailable = false;     // Don't rethrow, just return formatted result.
                }
                else
                {
                    logEntry = new LogEntry(
                        string.Format("An {0} Exception occurred when calling GetBookmark on the Activity Manager.", ex.Message),
                        new List<string>(new string[] { "General", "Client" }),
                        new Dictionary<string, object>() {
                            { "Exception", ex },
                            { "Bookmark string", bookmark },
                            { "BrowsePath", BrowsePath }
                        },
                        System.Diagnostics.TraceEventType.Error);

                    Logger.Log(logEntry);
                    // Other exceptions carry no Status, so the result has a null inner status and
                    // only FailedToResolveBookmark. The exception itself goes only to the log.
                    result = new SingleResult<IUidBase>(null, ClientStatus.FailedToResolveBookmark);
                    resultAvailable = false;     // Don't rethrow, just return formatted result.
                }
            }

            if (!resultAvailable)
            {
                return result;
            }

            // A call that returned normally but reported failure is mapped to FailedToGetModel,
            // which differs from the FailedToResolveBookmark used when the call threw.
            if (!bookMarkResult.Status.IsSuccessful)
            {
                return new SingleResult<IUidBase>(bookMarkResult.Status, ClientStatus.FailedToGetModel);
            }

            baseTXML = bookMarkResult.BookmarkValue;

            // Check that the result is not empty here

            if (string.IsNullOrEmpty(baseTXML))
            {
                return new SingleResult<IUidBase>(null, ClientStatus.FailedToGetModel);
            }

            try
            {
                // The bookmark value is parsed into a BaseT item, then converted to a model object
                // within this view's context and Id. Any failure in either step is logged together
                // with the XML and turned into FailedToCreateBaseTItem instead of being thrown.
                var baseTItem = mBaseTFactory.CreateBaseT(baseTXML);
                object childModel = mUidResultConverter.ConvertObject(baseTItem, ModelContext, Id);

                result = mUidResultConverter.ConvertToSingleResult<IUidBase>(childModel);
            }
            catch (Exception ex)
            {
                LogEntry logEntry;
                if (ex is StatusException)
                {
                    logEntry = new LogEntry(
                        "A StatusException occurred when attempting to create a BaseT item from xml.",
                        new List<string>(new string[] { "General", "Client" }),
                        new Dictionary<string, object>() {
                            { "StatusException", ex as StatusException },
                            { "Bookmark string", bookmark },
                            { "BrowsePath", BrowsePath },
                            { "Model XML", baseTXML }
                        },
                        System.Diagnostics.TraceEventType.Error);

                    Logger.Log(logEntry);
                    result = new SingleResult<IUidBase>((ex as StatusException).Status, ClientStatus.FailedToCreateBaseTItem);
                }
                else
                {
                    logEntry = new LogEntry(
                        string.Format("An {0} Exception occurred when attempting to create a BaseT item from xml.", ex.Message),
                        new List<string>(new string[] { "General", "Client" }),
                        new Dictionary<string, object>() {
                            { "Exception", ex },
                            { "Bookmark string", bookmark },
                            { "BrowsePath", BrowsePath },
                            { "Model XML", baseTXML }
                        },
                        System.Diagnostics.TraceEventType.Error);

                    Logger.Log(logEntry);
                    result = new SingleResult<IUidBase>(null, ClientStatus.FailedToCreateBaseTItem);
                }
            }

            return result;
        }



        #endregion

        #region ITool interface

        /// <summary>
        /// Returns a list of actions associated with this object.
        /// </summary>
        /// <returns>a list of Action objects</returns>
        public ResultList<IAction> GetAllActions()
        {
            return mGetAllChildrenWorker.GetActions();
        }

        /// <summary>
        /// The method used to retrieve child actions by browse name. Called from a specialized model object.
        /// </summary>
        /// <param name="pathList"></param>
        /// <returns></returns>
        public ResultList<IAction> GetActions(IEnumerable<string> pathList)
        {
            return mGetAllChildrenWorker.GetActionsByPaths(pathList);
        }

        /// <summary>
        /// Retrieves a child action by browse name. Called from a specialized model object.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public SingleResult<IAction> GetAction(string path)
        {
            return mGetAllChildrenWorker.GetActionByPath(path);
        }

        /// <summary>
        /// Returns an ITool's IImage
        /// </summary>
        /// <returns>The device icon</returns>
        public SingleResult<IImage> GetDeviceIcon()
        {
            // This is a synchronous wrapper: EndGetDeviceIcon waits on the AsyncResult, which
            // _GetDeviceIconCallback completes.
            IAsyncResult asyncResult = BeginGetDeviceIcon(delegate { }, null);
            return EndGetDeviceIcon(asyncResult);
        }

        /// <summary>
        /// Begin-end async method pair to retrieve the device icon.
        /// </summary>
        /// <param name="callback">Called when the async operation is completed.</param>
        /// <param name="state">Passed to the callback.</param>
        /// <returns>Containing the device icon.</returns>
        public IAsyncResult BeginGetDeviceIcon(AsyncCallback callback, Object state)
        {
            // This AsyncResult is the caller-facing handle. It travels as the inner read's state
            // so the callback can complete it.
            AsyncResult<SingleResult<IImage>> asyncResult = new AsyncResult<SingleResult<IImage>>(callback, state);

            BeginReadNodeAs<IImage, ImageType>(
                mImageFactory.CreateImage,
                NodeId,
                "DeviceIcon",
                new AsyncCallback(_GetDeviceIconCallback),
                asyncResult
            );

            return asyncResult;
        }

        /// <summary>
        /// Waits for the pending async operation to complete.
        /// </summary>
        /// <param name="ar">The reference to the pending asynchronous request to wait for.</param>
        /// <returns>The device icon for this device.</returns>
        public SingleResult<IImage> EndGetDeviceIcon(IAsyncResult ar)
        {
            // The cast fails with InvalidCastException for any handle not produced by
            // BeginGetDeviceIcon.
            AsyncResult<SingleResult<IImage>> asyncResult = (AsyncResult<SingleResult<IImage>>)ar;
            return asyncResult.EndInvoke();
        }

        /// <summary>
        /// Returns an ITool's IImage
        /// </summary>
        /// <returns>The resource device icon</returns>
        public SingleResult<IImage> GetResourceDeviceIcon()
        {
            return ReadNodeAs<IImage, ImageType>(
                mImageFactory.CreateImage,
                NodeId,
                "ResourceDeviceIcon"
            );
        }

        /// <summary>
        /// Returns a list of DD template associated with this object.
        /// </summary>
        /// <returns>a list of DD template objects</returns>
        public ResultList<IDdTemplate> GetAllTemplates()
        {
            return mGetAllChildrenWorker.GetDdTemplates();
        }

        /// <summary>
        /// The method used to retrieve child DD templates by browse name. Called from a specialized model object.
        /// </summary>
        /// <param name="nameList">Enumerable list of template names to get</param>
        /// <returns>a list of DD template objects</returns>
        public ResultList<IDdTemplate> GetTemplates(IEnumerable<string> nameList)
        {
            return mGetAllChildrenWorker.GetDdTemplatesByPaths(nameList);
        }

        /// <summary>
        /// Retrieves a child DD template
        /// </summary>
        /// <param name="name">The DD template name</param>
        /// <returns>The DD template object</returns>
        public SingleResult<IDdTemplate> GetTemplate(string name)
        {
            return mGetAllChildrenWorker.GetDdTemplateByPath(name);
        }

        /// <summary>
        /// Returns the result of applying a DD template
        /// </summary>
        /// <param name="name">The DD template name</param>
        /// <returns>The result of applying a DD template.</returns>
        public SingleResult<String> ApplyDdTemplate(string name)
        {
            SingleResult<String> outputResult;

            string ddTemplatebrowsepath;

            if (String.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name", "Must provide a valid name");
            }


            // The browse path handed to the Activity Manager is the parent path from
            // CreateBookmarkPath.
            ddTemplatebrowsepath = CreateBookmarkPath();


            ApplyDdTemplateSpecifier applyTemplateSpecifier = new ApplyDdTemplateSpecifier(
                activityManager.RootNodeId, ddTemplatebrowsepath, name, this.CreateCallContext(), Id);

            System.IAsyncResult ar = activityManager.BeginApplyDdTemplate(
                applyTemplateSpecifier, delegate { }, null);
            ApplyDdTemplateResult applyTemplateResult = activityManager.EndApplyDdTemplate(ar);

            if (applyTemplateResult.Status.IsSuccessful)
            {
                // On success, only a fixed message string is returned. Failures are reported under
                // ApplyDDTemplateWarning with the server status as the inner cause.
                outputResult = new SingleResult<string>("ApplyDdTemplate succeeded");
            }
            else
            {
                outputResult = new SingleResult<string>(applyTemplateResult.Status, ClientStatus.ApplyDdTemplateFailed);
            }

            return outputResult;
        }

        protected string GetNodeBrowsePath()
        {
            // Finds the last occurrence of this view's Id in BrowsePath, ignoring case, and keeps
            // everything up to and including it. Example: with BrowsePath "/Root/Dev/abc/Sub" and
            // Id "abc", the index is 10, plus the length 3 gives 13, so the result is
            // "/Root/Dev/abc". If the Id does not occur, LastIndexOf returns -1 and the cut falls
            // at Id length minus one.
            int indexOfMethod = BrowsePath.LastIndexOf(Id.ToString(), StringComparison.OrdinalIgnoreCase) + Id.ToString().Length;
            return BrowsePath.Substring(0, indexOfMethod);
        }

        /// <summary>
        /// Returns a list of unit relations
        /// </summary>
        /// <returns>a list of unit relations</returns>
        public ResultList<IUnitRelation> GetAllUnitRelations()
        {
            return mGetAllChildrenWorker.GetUnitRelations();
        }

        /// <summary>
        /// Returns a list of refresh relations
        /// </summary>
        /// <returns>a list of refresh relations</returns>
        public ResultList<IRefreshRelation> GetAllRefreshRelations()
        {
            return mGetAllChildrenWorker.GetRefreshRelations();
        }

        /// <summary>
        /// Create a bookmark path from the browsepath of this object.
        /// </summary>
        /// <returns>The created Path.</returns>
        protected string CreateBookmarkPath()
        {
            // Cuts BrowsePath just before the last occurrence of BrowseName, ignoring case, so the
            // result names the parent path with its trailing separator. Example: "/Root/Dev/View1"
            // with BrowseName "View1" keeps "/Root/Dev/". If BrowseName is absent, LastIndexOf
            // gives -1 and Substring throws ArgumentOutOfRangeException.
            string modifiedBP = BrowsePath.Substring(0, BrowsePath.LastIndexOf(this.BrowseName,StringComparison.OrdinalIgnoreCase));
            return StripRootPrefix(modifiedBP);
        }
        #endregion ITool interface

        Velledex.CCS.Client.Interfaces.Results.TransferConfigResult ITransferableView.TransferConfig(SystemId targetSystemId, ViewEnum targetViewEnum, bool overWrite)
        {
            Velledex.CCS.Client.Interfaces.Results.TransferConfigResult transferConfigResult = null;

            // The source end point comes from the derived class, and the target is built from the
            // caller's system and view.
            TransferConfigEndPoint sourceEndpoint = GetSourceTransferConfigEndPoint();
            TransferConfigEndPoint targetEndpoint = new TransferConfigEndPoint(targetSystemId, targetViewEnum);

            string browsePath = CreateBookmarkPath();

            TransferConfigSpecifier transferConfigSpecifier = new TransferConfigSpecifier(
                activityManager.RootNodeId, browsePath, sourceEndpoint, targetEndpoint, this.CreateCallContext(), overWrite);

            Velledex.CCS.InformationModel.Interfaces.Results.TransferConfigResult result = null;
        

            IAsyncResult ar = activityManager.BeginTransferConfig(
                transferConfigSpecifier, delegate { }, null);
            result = activityManager.EndTransferConfig(ar);

            List<TransferConfigParameterErrorDetail> errorDetailList = new List<TransferConfigParameterErrorDetail>();
            // Per-parameter details are gathered only when the transfer failed and the server
            // supplied a list. Otherwise the detail list stays empty but is never null.
            if (!result.Status.IsSuccessful && result.ParameterErrorResultList != null)
            {
                foreach (TransferConfigParameterErrorResult item in result.ParameterErrorResultList)
                {
                    // Each failing variable path is resolved from the root node. A failed lookup
                    // is kept inside the detail rather than aborting the loop.
                    SingleResult<IParameter> parameterResult = ReadNodeAs<IParameter, VariableType>(
                        ParameterFactory.CreateParameter, activityManager.RootNodeId, item.VariableBrowsePath);

                    TransferConfigParameterErrorDetail error = new TransferConfigParameterErrorDetail(item.Status, parameterResult);

                    errorDetailList.Add(error);
                }

            }
            transferConfigResult = new Velledex.CCS.Client.Interfaces.Results.TransferConfigResult(result.Status, errorDetailList);

            return transferConfigResult;
        }

        

        #region Private methods

        /// <summary>
        /// The callback of the device icon read, completes the pending device icon request with the read result.
        /// </summary>
        /// <param name="ar">Async result from the device icon read.</param>
        private void _GetDeviceIconCallback(IAsyncResult ar)
        {
            SingleResult<IImage> result = EndBrowse<IImage>(ar);
            AsyncResult<SingleResult<IImage>> asyncResult = (AsyncResult<SingleResult<IImage>>)ar.AsyncState;
            // The read result is always passed on as it is, whether it succeeded or failed. The
            // "false" argument marks the completion as not synchronous.
            asyncResult.SetAsCompleted(result, null, false);
        }
        #endregion
    }
}
