using System;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Fdi.Uid;

namespace Velledex.CCS.InformationModel.Fdi.Nodes
{
    /// <summary>
    /// UA Varible Node Class
    /// This node is used to create/provide some variables, and the variable is codnfigured using an underlying FDI Variable
    /// </summary>
    public abstract class VariableNode : ConfigurationNode, ConfigurationNodeHandle, IBookmarkable
    {
        /// <summary>
        /// The three flags are set only in the constructor through private setters, so they stay
        /// fixed for the lifetime of the node.
        /// </summary>
        private bool isUnderReview;
        private bool noMethods;
        private bool useValidityForVisibility;

        /// <summary>
        /// Indicates the ParameterUnderReview flag for this variable
        /// </summary>        
        public bool IsUnderReview
        {
            get
            {
                return this.isUnderReview;
            }
            private set
            {
                this.isUnderReview = value;
            }
        }

        /// <summary>
        /// Indicates the NoMethodsForUnderReview flag for this variable
        /// </summary>        
        public bool NoMethods
        {
            get
            {
                return this.noMethods;
            }
            private set
            {
                this.noMethods = value;
            }
        }

        /// <summary>
        /// Indicates the UseValidityForVisibility flag for this variable
        /// </summary>
        public bool UseValidityForVisibility
        {
            get
            {
                return this.useValidityForVisibility;
            }
            private set
            {
                this.useValidityForVisibility = value;
            }
        }             
      
        /// <summary>
        /// Constructor for Variable Node
        /// </summary>        
        /// <param name="nodeData">This contains Node specific received from the Device</param>
        /// <param name="nodeBuilder">This is to create the node </param>
        /// <param name="referenceManager">This contains information about the references to be created from this node</param>
        /// <param name="attributeProviderManager">This provides the attributes on this node</param>        
        protected VariableNode(NodeData nodeData, INodeBuilder nodeBuilder, IReferenceProviderManager referenceManager, IAttributeProviderManager attributeProviderManager)
            : base(nodeData, nodeBuilder, referenceManager, attributeProviderManager)
        {
            // Check if the variable is under review
            if (nodeData.Data.ContainsKey("IsUnderReview"))
            {
                // The base constructor has already read the configuration entries, so a missing
                // configuration entry is reported before any missing flag. Unboxing throws
                // InvalidCastException if the stored value is not a bool, and
                // NullReferenceException if it is null.
                this.IsUnderReview = (bool)nodeData.Data["IsUnderReview"];
            }
            else
            {
                // In case its not a valid exception, throw it
                throw new ArgumentException("IsUnderReviewKey not found in Node Data", nameof(nodeData));
            }

            // Check if the variable allows method to be active while under review
            if (nodeData.Data.ContainsKey("ParamNoMethodsKey"))
            {
                // The same unboxing rule applies here. The key is looked up exactly as written,
                // and its naming style differs from "IsUnderReview".
                this.NoMethods = (bool)nodeData.Data["ParamNoMethodsKey"];
            }
            else
            {
                // In case its not a valid exception, throw it
                throw new ArgumentException("ParamNoMethodsKey not found in Node Data", nameof(nodeData));
            }

            // Check if the variable is visiable based on the validity
            if (nodeData.Data.ContainsKey("ParamUseValidtyForVisibilityKey"))
            {
                this.UseValidityForVisibility = (bool)nodeData.Data["ParamUseValidtyForVisibilityKey"];
            }
            else
            {
                // In case its not a valid exception, throw it
                throw new ArgumentException("ParamUseValidtyForVisibilityKey not found in Node Data", nameof(nodeData));
            }

            // This line is reached only when all three flags were found, so every constructed
            // variable node has this generator type.
            this.BookmarkGeneratorType = typeof(ParameterUidGenerator);
        }

        /// <summary>
        /// The setter is private and the only assignment is in the constructor, so this is always
        /// ParameterUidGenerator.
        /// </summary>
        public Type BookmarkGeneratorType { get; private set; }    
     }
}
