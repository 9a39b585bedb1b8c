using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Specifiers;
using Velledex.CCS.Common.Async;
using System;
using System.Collections.Generic;

/// <summary>
/// This is the Model Provider for the Access Control Model Factory
/// </summary>
public class AccessControlModelProvider : IAccessControlModelProvider
{
    /// <summary>
    /// The access control provider.
    /// </summary>
    private readonly IAccessControlProvider accessControlFactory;

    /// <summary>
    /// The allowed model specifier types.
    /// </summary>
    private readonly Dictionary<Type, string> allowedModelSpecifierTypes = new Dictionary<Type, string>();

    /// <summary>
    /// Gets the allowed specifier types.
    /// </summary>
    /// <value>
    /// The allowed specifier types.
    /// </value>
    public virtual IEnumerable<Type> AllowedSpecifierTypes
    {
        get
        {
            // Returns a copy so callers cannot add to or remove from the registered types.
            var allowedSpecifierTypes = new List<Type>();
            allowedSpecifierTypes.AddRange(allowedModelSpecifierTypes.Keys);
            return allowedSpecifierTypes;
        }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="AccessControlModelProvider" /> class.
    /// </summary>
    /// <param name="accessControlFactory">The access control provider.</param>
    /// <exception cref="System.ArgumentNullException">accessControlFactory cannot be a null value</exception>
    public AccessControlModelProvider(IAccessControlProvider accessControlFactory)
    {
        if (accessControlFactory == null)
        {
            throw new ArgumentNullException("accessControlFactory");
        }

        this.accessControlFactory = accessControlFactory;
    }

    /// <summary>
    /// Registers the allowed specifier type.
    /// </summary>
    /// <typeparam name="TModelSpecifier">The type of the model specifier.</typeparam>
    /// <param name="path">The path.</param>
    public void RegisterAllowedSpecifierType<TModelSpecifier>(string path)
        where TModelSpecifier : SystemIdentificationSpecifier
    {
        Type type = typeof(TModelSpecifier);
        // Dictionary.Add throws if the same specifier type is registered twice.
        allowedModelSpecifierTypes.Add(type, path);
    }

    /// <summary>
    /// Gets the type of the producible model.
    /// </summary>
    /// <value>
    /// The type of the producible model.
    /// </value>
    public virtual Type ProducibleModelType
    {
        get { return typeof(IAccessControl); }
    }

    /// <summary>
    /// Creates the specified model specifier.
    /// </summary>
    /// <param name="modelSpecifier">The model specifier.</param>
    /// <param name="modelContext">The model context.</param>
    public virtual IModel Create(IModelSpecifier modelSpecifier, IModelContext modelContext)
    {
        // The empty callback is needed because the work finishes in OnGetAccessControlCompleted;
        // EndCreate blocks until then.
        IAsyncResult ar = BeginCreate(modelSpecifier, modelContext, completed => { }, null);
        return EndCreate(ar);
    }

    /// <summary>
    /// Begins the create.
    /// </summary>
    /// <param name="modelSpecifier">The model specifier.</param>
    /// <param name="modelContext">The model context.</param>
    /// <param name="callback">The callback.</param>
    /// <param name="state">The state.</param>
    public IAsyncResult BeginCreate(IModelSpecifier modelSpecifier, IModelContext modelContext, AsyncCallback callback, object state)
    {
        var ar = new AsyncResult<IModel>(callback, state);
        SystemIdentificationSpecifier specifier = null;
        string modelPath = string.Empty;

        // The loop does not stop at the first match, so if several registered types match (for
        // example a base and a derived specifier), the last one enumerated decides the path.
        foreach (var map in allowedModelSpecifierTypes)
        {
            if (map.Key.IsInstanceOfType(modelSpecifier))
            {
                specifier = (SystemIdentificationSpecifier)modelSpecifier;
                modelPath = map.Value;
            }
        }

        if (specifier == null)
        {
            // An unregistered specifier completes synchronously with a null model instead of
            // throwing.
            ar.SetAsCompleted(null, null, true);
            return ar;
        }

        // The request key is the registered path followed by the system identification text; a
        // null identification leaves just the path.
        accessControlFactory.BeginGetAccessControl(modelPath + specifier.SystemIdentification?.ToString(), modelContext, specifier.SystemIdentification, OnGetAccessControlCompleted, ar);

        return ar;
    }

    /// <summary>
    /// Completes the model creation once the access control has been obtained.
    /// </summary>
    /// <param name="accessControlResult">The asynchronous result of the access control request.</param>
    private void OnGetAccessControlCompleted(IAsyncResult accessControlResult)
    {
        // The provider's own async result travels as the state, so the completion knows which
        // request to finish.
        var ar = (AsyncResult<IModel>)accessControlResult.AsyncState;
        IAccessControl accessControl;
        try
        {
            accessControl = accessControlFactory.EndGetAccessControl(accessControlResult);
        }
        catch (Exception ex)
        {
            ar.SetAsCompleted(null, ex, true);
            return;
        }

        ar.SetAsCompleted(accessControl, null, true);
    }

    /// <summary>
    /// Ends the create.
    /// </summary>
    /// <param name="ar">The ar.</param>
    public IModel EndCreate(IAsyncResult ar)
    {
        return ((AsyncResult<IModel>)ar).EndInvoke();
    }
}
