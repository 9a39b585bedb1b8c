using System;
using System.Threading.Tasks;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.Compare.Implementation.ViewModels
{
    public partial class ParameterCompareViewModel
    {
        /// <summary>
        /// Finds the right side's parameter for the left one (after the left one is initialized) and builds its view model;
        /// a parameter the right side lacks is shown as an empty parameter.
        /// </summary>
        public async Task InitializeRightParameterAsync()
        {
            if (RightParameter != null)
            {
                return;
            }

            GetRightParameterModel();

            if (rightParameter == null)
            {
                RightParameter = new EmptyParameterViewModel();
                return;
            }

            IParameterViewModel right = UidRendererServiceLocator.Instance.ParameterViewModelFactory.CreateParameterViewModel(rightParameter);
            right.IsForBulkEdit = false;
            if (rightViewModelInfo.UidContentInfo != null)
            {
                right.IsReadOnly = rightViewModelInfo.UidContentInfo.IsReadOnly;
            }

            right.ParameterChangeNotificationCallback = this;
            RightParameter = right;

            if (right is IItemViewModelDataInitialization initialization)
            {
                await initialization.InitializeDataAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Writes the source side's value to the target parameter (its pre- and post-edit actions run as for a user edit).
        /// </summary>
        private async Task CopyValueAsync(IItemViewModel source, IParameterViewModel target)
        {
            if (!(source is IParameterViewModel sourceParameter) || target == null || target.IsReadOnly)
            {
                return;
            }

            object value = ((IAttributeViewModel)sourceParameter.Value).Data;
            await target.InvokeActionsAndWriteAsync(value).ConfigureAwait(false);
        }

        /// <summary>
        /// The index of an enumerated parameter's selected item.
        /// </summary>
        private static uint GetEnumeratedValue(IAttributeViewModel enumeratedItemValue)
        {
            object data = enumeratedItemValue?.Data;
            if (data is Value value)
            {
                data = value.Data;
            }

            return data == null ? 0 : Convert.ToUInt32(data);
        }
    }
}
