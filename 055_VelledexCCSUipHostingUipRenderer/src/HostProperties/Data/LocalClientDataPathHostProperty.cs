using Fdi.Frame;

namespace Velledex.CCS.UipHosting.UipRenderer.HostProperties.Data
{
    /// <summary>
    /// Host property that provides the methods to work with the local client data path.
    /// </summary>
    public class LocalClientDataPathHostProperty : HostProperty
    {
        /// <summary>
        /// Constructor for class.  Opens the host property with the local client data path to make it
        /// available to other methods through the HostService object.
        /// </summary>
        /// <param name="path"></param>
        public LocalClientDataPathHostProperty(string path)
        {
            // The key is the enum name as text, so renaming the enum member changes the key the
            // frame looks up.
            Key = HostPropertyKeys.LocalClientDataPath.ToString();
            // The path is stored as given; null or empty is not rejected here.
            Value = path;
        }
    }
}
