using System;
using Velledex.DeviceScreens.Common.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.Specifiers
{
    /// <summary>
    /// Holds the <see cref="IBlockMenuInformation"/> which will try to access <see cref="INodeManager"/> to get a set additional information
    /// </summary>
    public class BlockNavigationMenuSpecifier : INavigationMenuSpecifier
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BlockNavigationMenuSpecifier"/> class.
        /// </summary>
        /// <param name="blockMenuInformation">
        /// Holds the <see cref="IBlockMenuInformation"/> which will try to access <see cref="INodeManager"/> to get a set additional information
        /// </param>
        public BlockNavigationMenuSpecifier(
            IBlockMenuInformation blockMenuInformation)
        {
            // A null block menu information is rejected here, so consumers can read
            // BlockMenuInformation without a null check.
            if (null == blockMenuInformation)
                throw new ArgumentNullException("blockMenuInformation");

            // The setter is private, so the information cannot be replaced after construction.
            BlockMenuInformation = blockMenuInformation;
        }

        /// <summary>
        /// gets the BlockMenuInformation
        /// </summary>
        public IBlockMenuInformation BlockMenuInformation { get; private set; }
    }
}
