/*
 * Extends the workspace director with scaled value access, next to the unscaled get and set it
 * inherits.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Configuration.Interfaces.Specifiers;

namespace Velledex.CCS.Fdi.Core
{
    public interface IScaledWorkspaceDirector : IWorkspaceDirector
    {
        Configuration.Interfaces.Results.SetValueResult SetScaledValue(SetValueSpecifier setValueSpecifier, CallHandleContext context);

        /// <summary>
        /// Follows the Begin/End asynchronous pattern: pass the returned IAsyncResult to
        /// EndGetScaledValue to obtain the value.
        /// </summary>
        System.IAsyncResult BeginGetScaledValue(GetValueSpecifier getSourceValueSpecifier, CallHandleContext context, System.AsyncCallback callback, object state);
        Value EndGetScaledValue(System.IAsyncResult asyncResult);
    }
}
