using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.Behaviors
{
    /// <summary>
    /// Class that encapsulates behaviors that can be invoked as part of the UID Rendering process.
    /// Implements <see cref="IRendererBehavior"/>.
    /// </summary>
    public class RendererBehavior : IRendererBehavior
    {
        #region Private Members

        /// <summary>
        /// Reflects whether the renderer will allow out of range displayed values to be input requested.
        /// </summary>
        private bool _shouldAllowValueOutOfRangeInputs;

        /// <summary>
        /// Reflects whether the renderer will allow user methods to be run.
        /// </summary>
        private bool _shouldAllowUserMethodsToRun;

        /// <summary>
        /// Reflects whether the renderer will allow UIPs to be run.
        /// </summary>
        private readonly bool _shouldAllowUipsToRun;

        #endregion

        #region IRendererBehavior Members

        /// <summary>
        /// Gets or sets a value indicating whether out of range displayed values should be allowed input.
        /// </summary>
        /// <value>A value indicating whether out of range displayed values should be allowed input.</value>
        public bool ShouldAllowValueOutOfRangeInputs
        {
            get
            {
                // Online behaviour returns false here, offline returns true, unless a caller has
                // set it since.
                return _shouldAllowValueOutOfRangeInputs;
            }

            set
            {
                _shouldAllowValueOutOfRangeInputs = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user methods should be run.
        /// </summary>
        /// <value>A value indicating whether the user methods should be run.</value>
        public bool ShouldAllowUserMethodsToRun
        {
            get
            {
                return _shouldAllowUserMethodsToRun;
            }

            set
            {
                _shouldAllowUserMethodsToRun = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the UIPs should be run.
        /// </summary>
        /// <value>A value indicating whether the UIPs should be run.</value>
        public bool ShouldAllowUipsToRun
        {
            // Read-only: DefaultOnlineRendererBehavior passes true and FdiOfflineRendererBehavior
            // passes false, and neither can be changed afterwards.
            get
            {
                return _shouldAllowUipsToRun;
            }
        }

        /// <summary>
        /// Whether a chart source reads its parameters and axis limits again when its data is
        /// initialized (off unless set).
        /// </summary>
        public bool RefreshChartOnInitData { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor creating a base renderer behavior object. It reflects whether the various behaviors should be
        /// allowed.
        /// </summary>
        /// <param name="shouldAllowValueOutOfRangeInputs">Whether out of range displayed values should be allowed input.</param>
        /// <param name="shouldAllowUserMethodsToRun">Whether user methods should be run.</param>
        /// <param name="shouldAllowUipsToRun">Whether UIPs should be run.</param>
        public RendererBehavior(
            bool shouldAllowValueOutOfRangeInputs,
            bool shouldAllowUserMethodsToRun,
            bool shouldAllowUipsToRun)
        {
            // Goes through the property setters, so a subclass sees the same assignment path as a
            // later change; only these two flags can change after construction.
            this.ShouldAllowValueOutOfRangeInputs = shouldAllowValueOutOfRangeInputs;
            this.ShouldAllowUserMethodsToRun = shouldAllowUserMethodsToRun;
            // UIP permission is fixed for the object's lifetime because the field is readonly and
            // has no setter.
            _shouldAllowUipsToRun = shouldAllowUipsToRun;
        }

        #endregion
    }
}
