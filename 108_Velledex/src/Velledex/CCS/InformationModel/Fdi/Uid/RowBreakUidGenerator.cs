namespace Velledex.CCS.InformationModel.Fdi.Uid
{
    using System.Xml.Linq;
    using Configuration.Interfaces.Items.Reference;

    /// <summary>
    ///     Represents a generator for RowBreaks.
    /// </summary>
    public class RowBreakUidGenerator
        : IElementWriter
    {
        #region Public Methods

        /// <summary>
        ///     Writes a UID for a Row Break.
        /// </summary>
        /// <param name="parentElement"></param>
        /// <param name="appenderElementToModify"></param>
        /// <param name="drUidReference"></param>
        /// <param name="nodeContext"></param>
        /// <param name="attributeReadInfo"></param>
        public void WriteElement(
            XElement parentElement,
            XElement appenderElementToModify,
            Reference drUidReference,
            NodeContext nodeContext,
            ref AttributeReadInfo attributeReadInfo)
        {
            // A row break carries no data. The reference, context and read info are ignored, no
            // attributes are read, and no status is ever written.
            var rowBreakElement = new XElement("RowBreak");

            // Each call appends a new empty RowBreak element, so repeated calls give one break
            // each, in call order.
            appenderElementToModify.Add(rowBreakElement);
        }

        #endregion Public Methods
    }
}
