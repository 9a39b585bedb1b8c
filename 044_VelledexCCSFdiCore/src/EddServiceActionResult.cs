namespace Velledex.CCS.Fdi.Core
{
    /// <summary>
    /// How an EDD method or variable action ended, and the value it left.
    /// </summary>
    public class EddServiceActionResult
    {
        /// <param name="completed">True when the engine ended the action normally.</param>
        /// <param name="data">The action's value when it ended.</param>
        public EddServiceActionResult(bool completed, object data)
        {
            Aborted = !completed;
            Data = data;
        }

        /// <summary>
        /// True when the action did not end normally (aborted or failed).
        /// </summary>
        public bool Aborted { get; }

        public object Data { get; }
    }
}
