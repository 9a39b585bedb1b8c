/*
 * Pairs an axis id with its ScalingEnum scaling in a plain mutable holder; nothing is validated,
 * so a fresh instance has a null id and the enum's zero value.
 */
using Velledex.CCS.Common.Data;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Graph
{
    public class AxisScalingInfo
    {
        private string _axisId;
        private ScalingEnum _axisScale;

        /// <summary>
        /// Id of the axis.
        /// </summary>
        public string AxisId
        {
            get
            {
                return _axisId;
            }
            set
            {
                _axisId = value;
            }
        }

        /// <summary>
        /// Stores any value as given, including integers cast to ScalingEnum that name no member.
        /// </summary>
        public ScalingEnum Scaling
        {
            get
            {
                return _axisScale;
            }
            set
            {
                _axisScale = value;
            }
        }
    }
}
