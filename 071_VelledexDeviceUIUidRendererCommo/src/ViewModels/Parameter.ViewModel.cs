/*
 * Re-evaluates a parameter's eval attributes, then re-reads its value and runs the post-get step,
 * in that order; writing is handed to WriteValueWithInvokePostEditAction.
 */
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;
using System.Threading.Tasks;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    public abstract partial class ParameterViewModel : ItemViewModel, IParameterViewModel
    {
        #region Methods

        public async Task<Status> ReevaluateAllEvalExpr()
        {
            await ReevaluateEvalAttributesAsync();
            var valueResult = await ((IAttributeViewModel)Value).GetDataAsync(true);
            await PostGetValueAsync();

            // Once every await completes, the status is always Success; only Item1 of the data
            // result is carried into it.
            return new Status(null, StatusType.Success, valueResult.Item1);
        }



        public async Task WriteValue()
        {
            await WriteValueWithInvokePostEditAction();
        }
        #endregion
	}
}
