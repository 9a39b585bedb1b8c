namespace Velledex.CCS.Configuration.EddWrapper.Interop
{
    /// <summary>
    /// An image of the device description: its bytes and the path it was stored under.
    /// </summary>
    public class WrapperImageDataClass : WrapperImageData
    {
        internal WrapperImageDataClass(byte[] data, string path)
        {
            Data = data;
            Path = path;
        }

        public string Path { get; }

        public object Data { get; }
    }
}
