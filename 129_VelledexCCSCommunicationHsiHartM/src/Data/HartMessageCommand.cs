using System;

namespace Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces.Data
{
    /// <summary>
    /// A derived message used for the command messages
    /// </summary>
    public class HartMessageCommand : HartMessage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public HartMessageCommand(byte[] data) : base(data)
        {
            // The base constructor has already run with null by this point, so the check only
            // rejects the object after construction.
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
        }
    }
}
