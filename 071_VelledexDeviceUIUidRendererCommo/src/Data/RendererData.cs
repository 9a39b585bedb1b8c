/*
 * Generic renderer data that holds one value of any type, fixed at construction.
 */
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.Data
{
    public class RendererData<T>:IRendererData
    {
        private T _data;
        /// <summary>
        /// Null or default values of T are accepted without any check.
        /// </summary>
        public RendererData(T data)
        {
            this._data = data;
        }

        public T Data
        {
            get{ return _data; }
        }
    }
}
