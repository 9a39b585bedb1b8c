namespace Velledex.CCS.Common.Data
{
    /// <summary>
    /// An image of a device description or resource package: the path it was read from and its raw (encoded) bytes.
    /// </summary>
    public class ImageData
    {
        public ImageData(string path, byte[] data)
        {
            Path = path;
            Data = data;
        }

        public string Path { get; private set; }

        public byte[] Data { get; private set; }
    }
}
