/*
 * Carries two flags for a variable parameter, created only inside this assembly.
 */
namespace Velledex.DeviceUI.Compare.Implementation.Models
{
    /// <summary>
    /// 变量参数的质量
    /// </summary>
    public class ParameterDataQuality
    {
        /// <summary>
        /// 标识变量参数是本地还是远程
        /// </summary>
        public bool IsVariableLocal { get; set; }
        /// <summary>
        /// 无数据处理标志
        /// </summary>
        public bool NoReadHandling { get; set; }
        /// <summary>
        /// Both flags start false, so a new instance means a non-local variable with no-read
        /// handling off.
        /// </summary>
        internal ParameterDataQuality()
        {
            IsVariableLocal = false;
            NoReadHandling = false;
        }
    }
}
