/*
 * Keeps at most one provider for each pair of model type and specifier type, and creates models
 * through that provider using the begin/end asynchronous pattern. The constructor registers each
 * given provider and also keeps it in a list exposed through Providers. The lookup dictionary is
 * guarded by locking on the dictionary itself. BeginCreate finds the provider, starts the
 * provider's own creation with a completion callback, and returns the factory's result object.
 * That callback turns the provider's outcome into that result. Create simply begins and then ends
 * the same call.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Client.Interfaces;

public class ModelFactory : IModelFactory
{
    /// <summary>
    /// Only providers passed to the constructor are listed here; RegisterProvider and
    /// ReRegisterProvider change the lookup but not this list.
    /// </summary>
    private List<IModelProvider> providers;
    private readonly Dictionary<ModelSpecifierKey, IModelProvider> lookUpModelProvider;

    public ModelFactory(IEnumerable<IModelProvider> listProviders)
    {
        providers = new List<IModelProvider>();
        lookUpModelProvider = new Dictionary<ModelSpecifierKey, IModelProvider>();

        if (listProviders == null) throw new ArgumentNullException(nameof(listProviders));

        foreach (var provider in listProviders)
        {
            RegisterProvider(provider);
            // A provider is listed only after its registration succeeded, so a duplicate key
            // aborts construction before the offending provider is added.
            providers.Add(provider);
        }
    }

    public void ReRegisterProvider(IModelProvider provider)
    {
        if (provider == null) throw new ArgumentNullException(nameof(provider));
        lock (lookUpModelProvider)
        {
            // Keys are collected first because removing entries while enumerating the dictionary
            // would invalidate the enumerator.
            var keys = new List<ModelSpecifierKey>();
            foreach (var kvp in lookUpModelProvider)
            {
                // Matches on runtime type, so every key owned by any provider of the same class is
                // dropped, not just keys of this instance.
                if (kvp.Value.GetType() == provider.GetType())
                    keys.Add(kvp.Key);
            }

            foreach (var key in keys)
            {
                lookUpModelProvider.Remove(key);
            }
        }
        // Registration takes the lock again on its own after the removals.
        RegisterProvider(provider);
    }

    public IEnumerable<IModelProvider> Providers
    {
        get { return providers; }
    }

    public void RegisterProvider(IModelProvider provider)
    {
        if (provider == null) throw new ArgumentNullException(nameof(provider));

        if (provider.AllowedSpecifierTypes == null)
            throw new MissingSpecifierTypesException(string.Format("The AllowedSpecifierTypes list was null in the {0} provider.", provider));

        if (provider.ProducibleModelType == null)
            throw new MissingProducibleTypeException(string.Format("The producible model type is null in the {0} provider.", provider));

        lock (lookUpModelProvider)
        {
            foreach (var modelSpecifier in provider.AllowedSpecifierTypes)
            {
                // Example: a provider producing model M with allowed specifiers S1 and S2 adds the
                // keys (M,S1) and (M,S2); keys added before a duplicate is found stay in the
                // dictionary.
                var key = new ModelSpecifierKey(provider.ProducibleModelType, modelSpecifier);

                //if it already exists we have to throw an exception as there can't be multiple model producers for the same model specifier type
                if (lookUpModelProvider.ContainsKey(key))
                    throw new DuplicateModelTypeException(string.Format("ModelType {0} already exists", provider.ProducibleModelType));

                //add it to the lookup list
                lookUpModelProvider.Add(key, provider);
            }
        }
    }

    public TModel Create<TModel, TSpecifier>(TSpecifier specifier, IModelContext modelContext) where TModel : class, IModel where TSpecifier : IModelSpecifier
    {
        // The empty callback is needed only to satisfy BeginCreate; the result comes back through
        // EndCreate.
        IAsyncResult asyncResult = BeginCreate<TModel, TSpecifier>(specifier, modelContext, ar => { }, null);
        return EndCreate<TModel>(asyncResult);
    }

    public IAsyncResult BeginCreate<TModel, TSpecifier>(TSpecifier specifier, IModelContext modelContext, AsyncCallback callback, Object state) where TModel : class, IModel where TSpecifier : IModelSpecifier
    {
        var asyncResult = new AsyncResult<TModel>(callback, state);

        //if it has not been set then throw an exception
        if (modelContext == null)
            throw new ArgumentNullException(nameof(modelContext),
                                                     "Must provide a valid IModelContext");

        //get the right model provider for the model and specifier types
        var key = new ModelSpecifierKey(typeof(TModel), typeof(TSpecifier));

        IModelProvider provider = null;


        lock (lookUpModelProvider)
        {
            var dictionary = lookUpModelProvider;

            //see if there is a Model Provider that can handle the requested Model type and Specifier type

            if (!dictionary.ContainsKey(key))
            {
                //we're done!
                throw new ModelProviderNotFoundException(string.Format("No Model Provider was found for model type {0} and specifier type {1}", typeof(TModel), typeof(TSpecifier)));
            }

            provider = dictionary[key]; //we know it's there as we just checked ContainsKey(key))
        }

        // The provider is called outside the lock. The state tuple carries the provider so the
        // callback can call its EndCreate and fill the matching result.
        provider.BeginCreate(specifier, modelContext, BeginCreateCompleted<TModel, TSpecifier>,
            new Tuple<IModelProvider, AsyncResult<TModel>>(provider, asyncResult));

        return asyncResult;
    }

    private void BeginCreateCompleted<TModel, TSpecifier>(IAsyncResult ar) where TModel : class, IModel where TSpecifier : IModelSpecifier
    {
        var tuple = (Tuple<IModelProvider, AsyncResult<TModel>>) ar.AsyncState;
        TModel model = null;
        Exception ex = null;
        try
        {
            // The `as` cast yields null when the provider returns a different type, which then
            // becomes a ModelCreationException below.
            model = tuple.Item1.EndCreate(ar) as TModel;
        }
        catch (Exception e)
        {
            ex = e;
        }
        if (model == null && ex == null)
        {
            ex = new ModelCreationException(string.Format("Unable to Create the model type {0} with specifier type {1}, model is null", typeof(TModel), typeof(TSpecifier)));
        }

        // Failures are stored in the result rather than thrown here, so they surface to whoever
        // ends the call.
        tuple.Item2.SetAsCompleted(model, ex, false);
    }

    public TModel EndCreate<TModel>(IAsyncResult ar) where TModel : class, IModel
    {
        // The cast fails if the handle did not come from BeginCreate with the same TModel.
        return ((AsyncResult<TModel>) ar).EndInvoke();
    }
}
