using System;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Fdi.Core;
using Configuration = Velledex.CCS.Configuration;

/// <summary>
/// The transfer's director as the scaled director its attribute resolvers take (114's TransferConfigOperatorFactory
/// hands it to AxisMinMaxResolver): a transfer moves the values as the device holds them, so a scaled get or set is
/// the unscaled one.
/// </summary>
public partial class WorkspaceDirector : IScaledWorkspaceDirector
{
    public Configuration.Interfaces.Results.SetValueResult SetScaledValue(Configuration.Interfaces.Specifiers.SetValueSpecifier setValueSpecifier, CallHandleContext context)
    {
        return SetUnscaledValue(setValueSpecifier, context);
    }

    public IAsyncResult BeginGetScaledValue(Configuration.Interfaces.Specifiers.GetValueSpecifier getSourceValueSpecifier, CallHandleContext context, AsyncCallback callback, object state)
    {
        return BeginGetUnscaledValue(getSourceValueSpecifier, context, callback, state);
    }

    public Value EndGetScaledValue(IAsyncResult asyncResult)
    {
        return EndGetUnscaledValue(asyncResult);
    }
}
