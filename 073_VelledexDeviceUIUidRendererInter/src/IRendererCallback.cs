namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// The interface that notifies renderer engine users (views) of a possible display update
    /// due to data / configuration changes. It is up to the users of the renderer to decide
    /// what to show / update.
    /// </summary>
    public interface IRendererCallback
    {
        /// <summary>
        /// Called with update data; the callback filters by CBTypes.
        /// </summary>
        void Update(IRendererInfo data);

        /// <summary>
        /// The update types this callback needs to receive.
        /// </summary>
        CallbackDataType[] CBTypes { get; }

    }

    /// <summary>
    /// Each renderer engine will return a data structure
    /// </summary>
    public interface IRendererInfo
    {
        /// <summary>
        /// Kind of update, its data and a label.
        /// </summary>
        CallbackDataType DataType { get; set; }
        IRendererData Data { get; set; }
        string Label { get; set; }
    }
}
