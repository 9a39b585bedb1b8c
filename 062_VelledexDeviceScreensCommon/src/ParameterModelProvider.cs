/*
 * Builds a lookup of device parameters keyed by the string form of each parameter's
 * ReferenceIdentifier attribute, taken from the view in the supplied content info. The three
 * Update methods each fill the same dictionary from a different source: all view parameters, every
 * block's parameters, or the parameters of a block picked by matching its name against the device
 * label. Nothing clears the dictionary, so one of them must run before the getters return
 * anything, and running several merges their entries. Parameters whose result or
 * ReferenceIdentifier attribute is unsuccessful are skipped silently.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.BlockInfoManager;
using Velledex.DeviceUI.Compare.Interfaces;
using Velledex.Utilities.Common;
using ReferenceIdentifier = Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.DeviceScreens.Common
{
    /// <summary>
    /// Provider class for generating Parameter Model 
    /// </summary>
    public class ParameterModelProvider : IParameterModelProvider
    {
        /// <summary>
        /// Device protocol
        /// </summary>
        public Protocol DeviceProtocol { get; set; }

        /// <summary>
        /// is Resource device
        /// </summary>
        public bool IsResourceDevice { get; set; }

        /// <summary>
        /// Shared by every Update method and both getters. Dictionary.Add throws ArgumentException
        /// on a repeated key, so an Update method run twice, or two methods that both yield the
        /// same reference id, will throw.
        /// </summary>
        private readonly Dictionary<string, IParameter> _parameterModel = new Dictionary<string, IParameter>();

        private readonly ViewCompareContentInfo _contentInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterModelProvider" /> class.
        /// </summary>
        /// <param name="contentInfo">The content information.</param>
        /// <exception cref="System.ArgumentNullException">contentInfo</exception>
        public ParameterModelProvider(ViewCompareContentInfo contentInfo)
        {
            // The view and device label are read from contentInfo later, so a null value is
            // rejected here rather than on the first Update call.
            if (contentInfo == null)
            {
                throw new ArgumentNullException(nameof(contentInfo));
            }
            DeviceProtocol = contentInfo.DeviceProtocol;
            IsResourceDevice = contentInfo.IsResourceDevice;
            _contentInfo = contentInfo;
        }

        /// <summary>
        /// Updates the eddl parameter model.
        /// </summary>
        public void UpdateEddlParameterModel()
        {
            // Reads parameters straight from the view, without going through blocks; a failed
            // overall result leaves the model unchanged.
            ResultList<IParameter> paramResult = _contentInfo.View.GetAllParameters();
            if (paramResult.Status.IsSuccessful)
            {
                foreach (SingleResult<IParameter> paramSingleResult in paramResult.ItemsList)
                {
                    if (paramSingleResult.Status.IsSuccessful)
                    {
                        var refIdAttr = paramSingleResult.Data.GetAttribute("ReferenceIdentifier");
                        if (refIdAttr.Status.IsSuccessful)
                        {
                            // The key is the ReferenceIdentifier's ToString, which is the same
                            // form the ReferenceIdentifier overload of GetParameter looks up.
                            _parameterModel.Add(((ReferenceIdentifier.ReferenceIdentifier)refIdAttr.Data.Value).ToString(), paramSingleResult.Data);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Update cross block parameter model
        /// </summary>
        public void UpdateCrossBlockFfParameterModel()
        {
            var paramResult = new ResultList<IParameter>();
            var blocksResult = _contentInfo.View.GetBlocks();

            var blocksList = new List<IBlock>();
            if (blocksResult.Status.IsSuccessful)
            {
                // Blocks whose own result failed are dropped, so a partial failure still loads the
                // parameters of the blocks that did succeed.
                blocksList = blocksResult.ItemsList.Where(singleResult => singleResult.Status.IsSuccessful).Select(singleResult => singleResult.Data).ToList();
            }         

            if (blocksResult.Status.IsSuccessful)
            {
                foreach (var block in blocksList)
                {
                    // Every successful block contributes its parameters, so reference ids must be
                    // unique across all blocks or Add will throw.
                    paramResult = block.GetAllParameters();
                    if (paramResult.Status.IsSuccessful)
                    {
                        foreach (SingleResult<IParameter> paramSingleResult in paramResult.ItemsList)
                        {
                            if (paramSingleResult.Status.IsSuccessful)
                            {
                                var refIdAttr = paramSingleResult.Data.GetAttribute("ReferenceIdentifier");
                                if (refIdAttr.Status.IsSuccessful)
                                {
                                    _parameterModel.Add(((ReferenceIdentifier.ReferenceIdentifier)refIdAttr.Data.Value).ToString(), paramSingleResult.Data);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Update non-cross block parameter model
        /// </summary>
        public void UpdateNonCrossBlockFfParameterModel()
        {
            var paramResult = new ResultList<IParameter>();
            // The attribute results are read by position below, index 0 as BlockType and index 1
            // as BlockIndex, so this order must stay in step with those reads.
            var blockAttrRequest = new List<string>
            {
                "BlockType", "BlockIndex"
            };

            var blocksResult = _contentInfo.View.GetBlocks();
            var blocksList = new List<IBlock>();
            if (blocksResult.Status.IsSuccessful)
            {
                blocksList = blocksResult.ItemsList.Where(singleResult => singleResult.Status.IsSuccessful).Select(singleResult => singleResult.Data).ToList();
            }
            
            foreach (var block in blocksList)
            {
                var blockAttrsResults = block.GetAttributes(blockAttrRequest);
                if (blockAttrsResults.Status.IsSuccessful)
                {
                    // If an attribute read fails, the defaults are kept: the enum's default value
                    // and index 0.
                    BlockTypeEnum blockType_Enum = default(BlockTypeEnum);
                    uint blockIndex_UInt = 0;
                    if (blockAttrsResults.ItemsList[0].Status.IsSuccessful)
                    {
                        blockType_Enum = (BlockTypeEnum)(blockAttrsResults.ItemsList[0].Data.Value);
                    }
                    if (blockAttrsResults.ItemsList[1].Status.IsSuccessful)
                    {
                        blockIndex_UInt = Convert.ToUInt32(blockAttrsResults.ItemsList[1].Data.Value);
                    }
                    string blockName;
                    // The Resource block is named by its type alone, for example RESOURCE; any
                    // other type gets its index appended, so a type with index 3 becomes its
                    // upper-cased name followed by 3.
                    if (blockType_Enum == BlockTypeEnum.Resource)
                    {
                        blockName = blockType_Enum.ToString().ToUpper();
                    }
                    else
                    {
                        blockName = blockType_Enum.ToString().ToUpper() + blockIndex_UInt;
                    }
                    // Contains is a substring test on the label, so the label only has to include
                    // the block name somewhere, not equal it.
                    if (_contentInfo.DeviceLabel.Contains(blockName))
                    {
                        // Each matching block replaces paramResult, so after the loop only the
                        // parameters of the last matching block in list order are added.
                        paramResult = block.GetAllParameters();
                    }
                }
            }

            // Runs once, after all blocks are checked; if no block matched, paramResult is still
            // the empty list created at the top.
            if (paramResult.Status.IsSuccessful)
            {
                foreach (SingleResult<IParameter> paramSingleResult in paramResult.ItemsList)
                {
                    if (paramSingleResult.Status.IsSuccessful)
                    {
                        var refIdAttr = paramSingleResult.Data.GetAttribute("ReferenceIdentifier");
                        if (refIdAttr.Status.IsSuccessful)
                        {
                            _parameterModel.Add(((ReferenceIdentifier.ReferenceIdentifier)refIdAttr.Data.Value).ToString(), paramSingleResult.Data);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets all parameters.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<IParameter> GetAllParameters()
        {
            // ToList returns a new list, so a caller's copy does not change when a later Update
            // adds entries.
            return _parameterModel.Values.ToList();
        }

        /// <summary>
        /// Gets the parameter.
        /// </summary>
        /// <param name="referenceId">The reference id.</param>
        /// <returns></returns>
        public IParameter GetParameter(string referenceId)
        {
            IParameter parameter;
            try
            {
                // The indexer throws KeyNotFoundException for an unknown id and
                // ArgumentNullException for a null one; both are caught, so the caller gets null
                // in either case.
                parameter = _parameterModel[referenceId];
            }
            catch (Exception)
            {
                parameter = null;
            }
            return parameter;
        }

        /// <summary>
        /// Gets the parameter.
        /// </summary>
        /// <param name="referenceId">The reference id.</param>
        /// <returns></returns>
        public IParameter GetParameter(ReferenceIdentifier.ReferenceIdentifier referenceId)
        {
            IParameter parameter;
            try
            {
                // The id is turned into the same string form used as the key when the model was
                // filled. A null referenceId throws inside the try and is turned into a null
                // result as well.
                parameter = _parameterModel[referenceId.ToString()];
            }
            catch (Exception)
            {
                parameter = null;
            }
            return parameter;
        }
    }
}
