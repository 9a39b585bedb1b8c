/*
 * Abstract base that rejects a null model or model context, keeps the context for subclasses and
 * callers, and passes the converter to ResultUidBase.
 */
using System;
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;

public abstract class UidContentBase : ResultUidBase, IUidContent
{
    private IModelContext m_ModelContext;

    public IModelContext ModelContext
    {
        get => m_ModelContext;
        // Only the constructor assigns the context, so callers cannot replace it.
        private set => m_ModelContext = value;
    }

    protected UidContentBase(SubUidT subUidT, IUidResultConverter resultConverter, IModelContext modelContext) : base(resultConverter)
    {
        // subUidT is only checked here, never stored; subclasses keep their own reference.
        if (subUidT == null)
        {
            throw new ArgumentNullException(nameof(subUidT), "the subUidT cannot be null.");
        }
        if (modelContext == null)
        {
            throw new ArgumentNullException(nameof(modelContext), "Must provide a valid ModelContext");
        }
        ModelContext = modelContext;
    }
}
