using System;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    /// <summary>
    /// The Result object for the GetTopLevelMenuByName method on an IConfigurationClient.
    /// </summary>
    public class GetTopLevelMenuByNameResult
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="status">Result status</param>
        /// <param name="menu">Top-level Menu</param>
        public GetTopLevelMenuByNameResult(Status status, Reference menu)
        {
            // A null status throws ArgumentNullException before either property is set, so every
            // instance carries a status. The menu is not checked and may be null, for example when
            // no menu matches the name.
            if(status == null)
            {
                throw new ArgumentNullException(nameof(status));
            }
            this.Status = status;
            this.Menu = menu;
        }

        /// <summary>
        /// The return code for this method.
        /// </summary>
        public Status Status { get; private set; }
        /// <summary>
        /// The Top-level Menu attasttributeresponses.
        /// </summary>
        public Reference Menu { get; private set; }
    }
}
