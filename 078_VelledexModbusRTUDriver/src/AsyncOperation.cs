using System;

namespace Velledex.ModbusRTU.Driver
{
    /// <summary>
    /// The RTU driver's async operation with a result: uModbus.TCPDriver.AsyncOperation&lt;T&gt;
    /// under the name its callers use (Transfer hands out AsyncOperation&lt;ModbusResponse&gt;).
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class AsyncOperation<T> : uModbus.TCPDriver.AsyncOperation<T>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="cb"></param>
        /// <param name="state"></param>
        public AsyncOperation(AsyncCallback cb, Object state)
            : base(cb, state)
        {
        }
    }
}
