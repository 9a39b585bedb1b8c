/*
 * Holds a read-only text label that is fixed at construction and passes the logger through to the
 * base item.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters
{
    public class StringLiteralViewModel : ItemViewModel
    {
        private readonly string _label;

        public string Label
        {
            get
            {
                return _label;
            }
        }

        /// <summary>
        /// The label is stored exactly as given, including null.
        /// </summary>
        public StringLiteralViewModel(string label, ILogger logger)
            : base(logger)
        {
            _label = label;
        }
    }
}
