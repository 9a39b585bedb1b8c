namespace Velledex.DeviceModel.Core.Models
{
    using System.Collections.Generic;
    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Common.Data.BlockInfoManager;
    using Velledex.DeviceScreens.Interfaces;
    
    /// <summary>
    ///     This class is used to create  View models for blocks (Analog/digital input/output, discrete input/output, multi-state input/output).
    /// </summary>
    /// <seealso cref="IBlockItem" />
    public class BlockItem : IBlockItem
    {
        /// <summary>
        /// All fields are set once in the constructor and never changed, so a BlockItem is
        /// immutable apart from the contents of the list it holds.
        /// </summary>
        private readonly IBlock block;
        private readonly uint blockIndex;
        private readonly string blockLabel;
        private readonly string blockHelp;
        private readonly BlockTypeEnum blockType;
        /// <summary>
        /// The caller's list is stored as given, with no copy, so changes made through
        /// TopLevelFunctionalGroups or by the caller are seen by both.
        /// </summary>
        private readonly List<ITopLevelFunctionalGroup> functionalGroups;
        private readonly IParameterModelListProvider parameterListProvider;

        /// <summary>
        ///     Gets the block.
        /// </summary>
        public IBlock Block
        {
            get
            {
                return this.block;
            }
        }
        /// <summary>
        ///     Gets the index of the block.
        /// </summary>
        public uint BlockIndex
        {
            get
            {
                return this.blockIndex;
            }
        }
        /// <summary>
        ///     Gets an encoded version of the block label.
        /// </summary>
        public string BlockLabel
        {
            get
            {
                return this.blockLabel;
            }
        }
        /// <summary>
        ///     Gets an encoded version of the block help.
        /// </summary>
        public string BlockHelp
        {
            get
            {
                return this.blockHelp;
            }
        }
        /// <summary>
        ///     Gets the type of the block.
        /// </summary>
        /// <value>
        ///     The type of the block.
        /// </value>
        public BlockTypeEnum BlockType
        {
            get
            {
                return this.blockType;
            }
        }
        /// <summary>
        ///     Gets the top level functional groups that belong to the block.
        /// </summary>
        /// <value>
        ///     The top level functional gorups under the block.
        /// </value>
        public List<ITopLevelFunctionalGroup> TopLevelFunctionalGroups
        {
            get
            {
                return this.functionalGroups;
            }
        }

        /// <summary>
        ///     Gets the <see cref="IParameterModelListProvider"/>
        /// </summary>
        /// <value>
        ///     The parameter list provider.
        /// </value>
        public IParameterModelListProvider ParameterListProvider
        {
            get
            {
                return this.parameterListProvider;
            }
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="BlockItem" /> class.
        /// </summary>
        /// <param name="block">The Block.</param>
        /// <param name="blockIndex">
        ///     Index of the block <see cref="IBlockQueries.GetBlockIndex(Velledex.CCS.Common.Data.Browsing.BrowseArguments)"/>.
        /// </param>
        /// <param name="blockLabel">The block label <see cref="IBlock.BlockLabel"/>.</param>
        /// <param name="blockType">Type of the block.</param>
        /// <param name="functionalGroups">
        ///     The functional groups.
        /// </param> 
        /// <param name="parameterListProvider">The parameter list provider.</param>
        /// <param name="blockHelp">The block help.</param>
        public BlockItem(
            IBlock block,
            uint blockIndex,
            string blockLabel,
            BlockTypeEnum blockType,
            List<ITopLevelFunctionalGroup> functionalGroups,
            IParameterModelListProvider parameterListProvider, 
            string blockHelp)
        {
            // The order of these assignments differs from the parameter order; each field maps to
            // its parameter by name, not by position.
            this.block = block;
            this.blockIndex = blockIndex;
            this.blockLabel = blockLabel;
            this.blockHelp = blockHelp;
            this.blockType = blockType;
            this.functionalGroups = functionalGroups;
            this.parameterListProvider = parameterListProvider;
        }
    }
}
