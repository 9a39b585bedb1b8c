namespace Velledex.CCS.Configuration.Common
{
    public partial class TransferConfigOperator
    {
        /// <summary>
        /// The pass a configuration transfer is in: the dry pass that checks the values before a
        /// download, the pass that writes, and the end.
        /// </summary>
        public enum TransferConfigStep
        {
            StartConfigStep,
            TransferStep,
            TransferConfigDone,
        }
    }
}
