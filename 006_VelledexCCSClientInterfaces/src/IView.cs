using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Subscription.Interfaces;
using System;
using System.Collections.Generic;

namespace Velledex.CCS.Client.Interfaces
{
    /// <summary>
    /// This interface will provide comprehensive interface to a specific View
    /// (as defined in Velledex.CCS.Common.Data.View.ViewEnum)
    /// </summary>
    public interface IView : IBaseNode, IModel
    {
        /// <summary>
        /// Gets the system id that the associated view is associated with
        /// </summary>
        SystemId Id { get; }

        /// <summary>
        /// Get all of the top level functional groups for that view. Functional groups
        /// are high level semantic grouping of parameters, blocks, actions, other functional
        /// groups and other child elements.
        /// </summary>
        /// <returns>Result list of ITopLevelFunctionalGroup. Each entry corresponds to the
        /// top level functional group for the system. If no top-level functional group exists then an empty
        /// result list is returned.</returns>
        Results.ResultList<ITopLevelFunctionalGroup> GetTopLevelFunctionalGroups();

        /// <summary>
        /// This method provides a list of all objects (block parameters and device parameters) that are defined in this view.
        /// </summary>
        ResultList<IParameter> GetAllParameters();

        /// <summary>
        /// Gets one or more Parameter objects from the Conduit IS server
        /// </summary>
        /// <param name="pathList">List of browse paths of length N</param>
        /// <returns>A result list containing N entries of the parameters that were fetched. Each result
        /// corresponds to the path at the same index in the passed in pathList. For example, this call:
        ///     ResultList&lt;IParameter&gt; resList = GetParameters(new string[] { path1, path2});
        /// will result in resList containing the result (and potentially the parameter object)
        /// in index 0 corresponding to path1. Further, result at index 1 would correspond to path2.
        /// Each parameter in the list could be null if that specific path could not be fetched.</returns>
        ResultList<IParameter> GetParameters(IEnumerable<string> pathList);

        /// <summary>
        /// This method will provide a single Parameter object given a path
        /// </summary>
        /// <param name="path">Browse Path</param>
        /// <returns>A SingleResult&lt;IParameter&gt; that includes the value if success, null otherwise.</returns>
        SingleResult<IParameter> GetParameter(string path);

        /// <summary>
        /// This method will take a reference identifier and extract the nodeid of the parameter from the ResourceXmlDataIdentifier
        /// If parameter exist simply return it otherwise bind to the parameter, create one and return it
        /// </summary>
        /// <param name="referenceIdentifier">A reference identifier</param>
        /// <returns>A SingleResult&lt;IParameter&gt; that includes the value if success, null otherwise.</returns>
        SingleResult<IParameter> GetParameterByRefId(IdedValueItemReferenceIdentifier referenceIdentifier);

        /// <summary>
        /// This method provides a list of all critical parameters
        /// </summary>
        /// <returns>A result list of the critical parameters.</returns>
        ResultList<IParameter> GetAllCriticalParameters();

        /// <summary>
        /// Gets the blocks defined in this view. Like the other list getters, the outcome travels
        /// in the result list rather than as an exception, so callers check each result before
        /// using its value.
        /// </summary>
        ResultList<IBlock> GetBlocks();

        /// <summary>
        /// Reads the current list of parameters whose values have been modified in this view. This
        /// is a one-time snapshot; use SubscribeToModifiedVariableList to be told about later
        /// changes.
        /// </summary>
        ResultList<IParameter> GetModifiedVariableList();

        /// <summary>
        /// Subscribes the callback to changes in the modified variable list. The callback takes two
        /// result types: one for published lists and a SubscribeToModelGoneResult for when the
        /// watched model goes away. The state object is handed back to the callback unchanged, and
        /// the returned SubscriptionId is the handle for this subscription.
        /// </summary>
        SingleResult<SubscriptionId> SubscribeToModifiedVariableList(IPublishing<PublishModifiedVariableListResult, SubscribeToModelGoneResult> callback, object state);

        /// <summary>
        /// Resolves a bookmark string back into a model. The result type is IUidBase rather than a
        /// specific node type, so callers must check which kind of model came back before casting
        /// it.
        /// </summary>
        SingleResult<IUidBase> GetModelFromBookmark(string bookmark);

        /// <summary>
        /// This method provides a list of all actions that are defined in this view.
        /// </summary>
        ResultList<IAction> GetAllActions();

        /// <summary>
        /// This method provide a list of actions given a list of browse paths
        /// </summary>
        /// <param name="pathList">List of N paths</param>
        /// <returns>A list of result of length N</returns>
        ResultList<IAction> GetActions(IEnumerable<string> pathList);

        /// <summary>
        /// This method will provide a single action object provided a browse path
        /// </summary>
        /// <param name="path">Browse path</param>
        /// <returns>A SingleResult&lt;IAction&gt; that includes the value if success, null otherwise.</returns>
        SingleResult<IAction> GetAction(string path);

        /// <summary>
        /// Gets the Icon image for the object
        /// </summary>
        /// <returns>Icon image for the object</returns>
        SingleResult<IImage> GetDeviceIcon();

        /// <summary>
        /// This will perform a BeginGetDeviceIcon call.
        /// </summary>
        /// <param name="callback">Callback to call when the begin is complete.</param>
        /// <param name="state">State that can include anything (or nothing)</param>
        /// <returns>ASync result handle</returns>
        IAsyncResult BeginGetDeviceIcon(AsyncCallback callback, Object state);

        /// <summary>
        /// Gets the the result of the call to BeginGetDeviceIcon
        /// </summary>
        /// <param name="ar">Previously returned hand from BeginGetDeviceIcon</param>
        /// <returns>The returned IImage</returns>
        SingleResult<IImage> EndGetDeviceIcon(IAsyncResult ar);

        /// <summary>
        /// This method provides access to a resource object in a device that can provide device specific capability
        /// resource which is an image for the device being used
        /// </summary>
        /// <returns>IImage interface for accessing the image</returns>
        SingleResult<IImage> GetResourceDeviceIcon();

        /// <summary>
        /// This method provides access to the relations from parameters.
        /// </summary>
        /// <returns>Result list of IUnitRelation objects</returns>
        ResultList<IUnitRelation> GetAllUnitRelations();

        /// <summary>
        /// This method provide access to the refresh relations from parameters.
        /// </summary>
        /// <returns>Result list of IRefreshRelation objects</returns>
        ResultList<IRefreshRelation> GetAllRefreshRelations();

        /// <summary>
        /// Get all of the DD Templates
        /// </summary>
        /// <returns>Result list of IDdTemplate's</returns>
        ResultList<IDdTemplate> GetAllTemplates();

        /// <summary>
        /// Get a list of DD Templates
        /// </summary>
        /// <param name="nameList">List of DD template names</param>
        /// <returns>A ResultList of IDdTemplate's</returns>
        ResultList<IDdTemplate> GetTemplates(IEnumerable<string> nameList);

        /// <summary>
        /// Get a single DD Template
        /// </summary>
        /// <param name="name">name of the DD Template</param>
        SingleResult<IDdTemplate> GetTemplate(string name);

        /// <summary>
        /// Apply the given DD Template to a device.
        /// </summary>
        /// <param name="name">name of the DD Template</param>
        SingleResult<string> ApplyDdTemplate(string name);
    }
}
