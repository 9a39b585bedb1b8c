/*
 * Keeps a reference count that starts at one; Increment and Decrement each change it by one and
 * return the new value, and Decrement never takes it below zero.
 */
namespace Velledex.DeviceModel.Core.DeviceModelServices
{
    public class ModifiedVariableListInstanceCount
    {
        private int refCount;

        public ModifiedVariableListInstanceCount()
        {
            refCount = 1;
        }

        /// <summary>
        /// Increments the reference count.
        /// </summary>
        public int Increment()
        {
            var newValue = refCount + 1;
            refCount = newValue;
            return newValue;
        }

        /// <summary>
        /// Decrements the reference count.
        /// </summary>
        public int Decrement()
        {
            // Once the count reaches zero, it stays there and zero is returned.
            if (refCount <= 0)
                return refCount;

            var newValue = refCount - 1;
            refCount = newValue;
            return newValue;
        }
    }
}
