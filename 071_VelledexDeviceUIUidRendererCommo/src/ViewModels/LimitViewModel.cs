using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.Utilities.Common;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    /// <summary>
    /// Represent a fuidview item line definition
    /// </summary>
    public class LimitViewModel : ILimitViewModel
    {
        #region Private fields

        /// <summary>
        /// Plain storage only: no range check and no change notification, so a binding sees a new
        /// value only when it reads the property again.
        /// </summary>
        private double _startValue;
        private double _endValue;
        /// <summary>
        /// Colour is kept as a packed uint and passed through unchanged; how it is split into
        /// channels is left to whoever draws the band.
        /// </summary>
        private uint _background;
        private string _help;
        /// <summary>
        /// Null until a caller assigns it; nothing here enforces that it is set before the limit is
        /// drawn.
        /// </summary>
        private IAxisViewModel _verticalAxis;
        private string _label;
        /// <summary>
        /// A plain bool rather than a WPF Visibility value, so a converter is needed when binding
        /// it to an element's visibility.
        /// </summary>
        private bool _visibility;

        #endregion

        /// <summary>
        /// Gets or sets the start value.
        /// </summary>
        public double StartValue
        {
            get { return _startValue; }
            set { _startValue = value; }
        }

        /// <summary>
        /// Gets or sets the end value.
        /// </summary>
        public double EndValue
        {
            get { return _endValue; }
            set { _endValue = value; }
        }

        /// <summary>
        /// Gets or sets the background
        /// </summary>
        public uint Background
        {
            get { return _background; }
            set { _background = value; }
        }

        /// <summary>
        /// Gets or sets the help
        /// </summary>
        public string Help
        {
            get { return _help; }
            set { _help = value; }
        }

        /// <summary>
        /// Gets or sets the axis to which the vertical value applies
        /// </summary>
        public IAxisViewModel VerticalAxis
        {
            get { return _verticalAxis; }
            set { _verticalAxis = value; }
        }

        /// <summary>
        /// Gets or sets the name or symbol associated with this point
        /// </summary>
        public string Label
        {
            get { return _label; }
            set { _label = value; }
        }

        /// <summary>
        /// Gets or sets whether the line is displayed or not
        /// </summary>
        public bool Visibility
        {
            get { return _visibility; }
            set { _visibility = value; }
        }
    }
}
