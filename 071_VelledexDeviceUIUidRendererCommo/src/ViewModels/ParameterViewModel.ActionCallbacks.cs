using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    public abstract partial class ParameterViewModel
    {
        /// <summary>
        /// Told when the parameter's refresh actions have completed (set by an action dialog that shows this parameter).
        /// </summary>
        public IRefreshActionsCompleteCallback RefreshActionsCompleteCallback { get; set; }

        /// <summary>
        /// Told when the parameter's pre-edit actions have completed.
        /// </summary>
        public IPreEditActionsCompleteCallback PreEditActionsCompleteCallback { get; set; }

        /// <summary>
        /// Told when the parameter's post-edit actions have completed.
        /// </summary>
        public IPostEditActionsCompleteCallback PostEditActionsCompleteCallback { get; set; }

        /// <summary>
        /// The pre-edit actions run once only, when the parameter is first shown.
        /// </summary>
        public bool InvokePreEditActionOnce { get; set; }

        /// <summary>
        /// The refresh actions run once only, when the parameter is first shown.
        /// </summary>
        public bool InvokeRefreshActionOnce { get; set; }

        /// <summary>
        /// Dynamic variables keep the value read when shown instead of being subscribed.
        /// </summary>
        public bool KeepDynamicVariablesStatic { get; set; }
    }
}
