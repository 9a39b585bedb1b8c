/*
 * A model provider that turns a view specifier or a block specifier into a
 * TopLevelFunctionalGroupProvider. AllowedSpecifierTypes and ProducibleModelType tell the caller
 * which specifiers it accepts and which model type it yields. BeginCreate checks that the given
 * context matches the view's or block's own context. It then builds the provider over that view or
 * block, using the view's or block's Id, and completes the result synchronously. Create and
 * EndCreate wrap this as a blocking call.
 */
using System;

using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Specifiers;
using System.Collections.Generic;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;

public class TopLevelFunctionalGroupModelProvider : IModelProvider
{
    private readonly ITopLevelFunctionalGroupFactory _topLevelFunctionalGroupsAliasFactory;
    private readonly IActivityManager _activityManager;
    private readonly Velledex.CCS.Common.Logging.Interfaces.ILogger _logger;

    public TopLevelFunctionalGroupModelProvider(ITopLevelFunctionalGroupFactory topLevelFunctionalGroupsAliasFactory, IActivityManager activityManager, ILogger logger)
    {
        _topLevelFunctionalGroupsAliasFactory = topLevelFunctionalGroupsAliasFactory;
        this._activityManager = activityManager;
        this._logger = logger;
    }

    /// <summary>
    /// A new list is returned on every read, so a caller that changes it does not affect the
    /// provider or other callers.
    /// </summary>
    public virtual IEnumerable<System.Type> AllowedSpecifierTypes
    {
        get
        {
            return new System.Collections.Generic.List<System.Type> 
            { 
                typeof(TopLevelFunctionalGroupAliasViewSpecifier), typeof(TopLevelFunctionalGroupAliasBlockSpecifier)
            };
        }
    }

    public virtual System.Type ProducibleModelType
    {
        get { return typeof(ITopLevelFunctionalGroupsAlias); }
    }

    public virtual IModel Create(IModelSpecifier modelSpecifier, IModelContext modelContext)
    {
        // Create returns once EndCreate yields the model, so the empty callback has nothing left
        // to do.
        IAsyncResult ar = this.BeginCreate(modelSpecifier, modelContext, (result) => { }, null);
        return this.EndCreate(ar);
    }

    public IAsyncResult BeginCreate(IModelSpecifier modelSpecifier, IModelContext modelContext, AsyncCallback callback, object state)
    {
        var asyncResult = new Velledex.CCS.Common.Async.AsyncResult<IModel>(callback, state);

        var viewSpecifier = modelSpecifier as TopLevelFunctionalGroupAliasViewSpecifier;
        var blockSpecifier = modelSpecifier as TopLevelFunctionalGroupAliasBlockSpecifier;

        if (viewSpecifier != null)
        {
            // A context mismatch throws straight from BeginCreate, before the result is completed,
            // so callers see it from BeginCreate and not from EndCreate.
            if (!modelContext.Equals(viewSpecifier.View.ModelContext)) throw new ModelContextMismatchException("The model context given to the model factory " + modelContext + "does not match the one in the device view " + viewSpecifier.View.ModelContext);

            var topLevelFunctionalGroupsAlias = new TopLevelFunctionalGroupProvider(viewSpecifier.View, this._topLevelFunctionalGroupsAliasFactory, this._activityManager, this._logger, modelContext, viewSpecifier.View.Id);

            // The true flag records synchronous completion, because the provider is built inline
            // with no asynchronous step.
            asyncResult.SetAsCompleted(topLevelFunctionalGroupsAlias, null, true);
        }

        if (blockSpecifier != null)
        {
            if (!modelContext.Equals(blockSpecifier.Block.ModelContext)) throw new ModelContextMismatchException("The model context given to the model factory " + modelContext + "does not match the one in the block " + blockSpecifier.Block.ModelContext);

            var topLevelFunctionalGroupsAlias = new TopLevelFunctionalGroupProvider(blockSpecifier.Block, this._topLevelFunctionalGroupsAliasFactory, this._activityManager, this._logger, modelContext, blockSpecifier.Block.Id);

            asyncResult.SetAsCompleted(topLevelFunctionalGroupsAlias, null, true);
        }

        return asyncResult;
    }

    public IModel EndCreate(IAsyncResult ar)
    {
        // The cast requires the result returned by BeginCreate; any other IAsyncResult throws
        // InvalidCastException.
        var asyncResult = (Velledex.CCS.Common.Async.AsyncResult<IModel>)ar;
        return asyncResult.EndInvoke();
    }
}
