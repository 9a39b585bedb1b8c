using Velledex.CCS.Common.Data;
using Velledex.CCS.Client.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Labels and help text come from the device, so they follow its language and must not be
    /// replaced with fixed strings.
    /// </summary>
    public interface IBlockMenuInformation : IMenuInformation
    {
        /// <summary>
        /// The client Block instance.
        /// </summary>
        IBlock Block { get; }

        /// <summary>
        /// The Label do not use hard coded Labels they are language dependent. 
        /// To guarantee language correctness, the strings need to be retreived from the device. 
        /// </summary>
        string BlockLabel { get; }

        /// <summary>
        /// The HelpText do not use hard coded HelpText strings they are language dependent. 
        /// To guarantee language correctness, the strings need to be retreived from the device. 
        /// </summary>
        string BlockHelp { get; }

        /// <summary>
        /// The block type.
        /// </summary>
        BlockInfoManager.BlockTypeEnum BlockType { get; }

        /// <summary>
        /// Returns the block's index.
        /// </summary>
        uint BlockIndex { get; }
    }
}
