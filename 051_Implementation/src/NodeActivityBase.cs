/*
 * Holds the node specifier shared by node activities. Subclasses store it through the protected
 * SetNodeSpecifier, and callers read it through the public read-only Specifier. The constructor
 * forwards the async result, system id and call context to ActivityBase.
 */
using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;

public abstract class NodeActivityBase : ActivityBase, ISpecifiedAction, IRunningAction
{
    #region Private members

    private INodeSpecifier _specifier;

    #endregion

    #region Constructor

    protected NodeActivityBase(
        IAsyncResult asyncResult,
        SystemId id,
        CallContext callContext)
        : base(asyncResult, id, callContext)
    {
    }

    #endregion

    #region Protected methods

    /// <summary>
    /// Property for accessing the specifier
    /// </summary>
    public INodeSpecifier Specifier
    {
        get { return _specifier;}
    }

    /// <summary>
    /// Until this is called, Specifier returns null.
    /// </summary>
    protected void SetNodeSpecifier(INodeSpecifier specifier)
    {
        _specifier = specifier;
    }

    #endregion
}
