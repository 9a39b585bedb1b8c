using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.BulkEdit.Interfaces;
using Velledex.Utilities.Common;

namespace Velledex.DeviceModel.Core.Providers
{
    /// <summary>
    /// This class provides the list of parameters used for some data screens, and a bulk edit's
    /// parameters of the device: all of them, and those marked for transfer.
    /// </summary>
    public class DeviceParameterListProvider : IParameterModelListProvider, IBulkEditParameterViewModelListProvider
    {
        /// <inheritdoc />
        public IEnumerable<IParameter> ParameterList => _parameterList;
        /// <summary>
        /// Starts empty rather than null so ParameterList can be read before GetAllParameters is
        /// called.
        /// </summary>
        private IEnumerable<IParameter> _parameterList = new List<IParameter>();
        private IView _view;

        /// <summary>
        /// Device parameter list provider constructor
        /// </summary>
        /// <param name="view">View to get parameters from</param>
        public DeviceParameterListProvider(IView view)
        {
            _view = view;
        }

        /// <summary>
        /// Get all the parameters requested
        /// </summary>
        /// <returns>returns a list of valid parameters</returns>
        public IEnumerable<IParameter> GetAllParameters()
        {
            // A non-empty list is reused, so the view is queried once; an empty result is fetched
            // again on every call.
            if (_parameterList.Any())
            {
                return _parameterList;
            }

            var result = _view.GetAllParameters();

            if (result.Status.IsSuccessful)
            {
                // Items whose own status failed are dropped, so the list can be shorter than the
                // view's parameter count.
                _parameterList = result.ItemsList.Where(o => o.Status.IsSuccessful).Select(o => o.Data).ToList();
            }

            // On a failed call the previous list, empty here, is returned instead of an error.
            return _parameterList;
        }

        /// <inheritdoc />
        public string NodeBrowsePath => _view.BrowsePath;

        /// <inheritdoc />
        public List<IParameterBase> GetOtherParameters() => GetAllParameters().Cast<IParameterBase>().ToList();

        /// <inheritdoc />
        public List<IParameterBase> GetForTransferParameters() => GetAllParameters()
            .Where(parameter => parameter.GetAttribute("IsMarkedForBulkTransfer").Data?.Value as bool? == true).Cast<IParameterBase>().ToList();

        /// <inheritdoc />
        public void Dispose()
        {
        }
    }
}
