/*
 * Static helpers for device-description XML. They create the default skeleton for a new data
 * element and locate either the document root or the block a node refers to. They also resolve a
 * symbol name through the node's configuration manager, recording a moniker subscription in the
 * read info, and encode an element's position in its tree as an index path. They hold no state,
 * and each works only from its arguments.
 */
using System;
using System.Text;
using System.Linq;
using System.Xml.Linq;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

public static class ModelXmlExtensions
{
	#region Create XML for a new data element
	public static XElement BuildDataElement(string concept, IStatusXmlFactory statusXmlFactory)
	{
		// Label and Help start with an empty status element, while Bookmark starts with a
		// successful AttributeStatus that carries the ObjectDescArgNotFound code and a false flag.
		XElement label = new XElement("Label", statusXmlFactory.CreateEmptyElement());
		XElement help = new XElement("Help", statusXmlFactory.CreateEmptyElement());
		XElement bookmark = new XElement("Bookmark",
			statusXmlFactory.CreateStatusElement("AttributeStatus", new Status(StatusCodes.InformationModelStatus.ObjectDescArgNotFound, StatusType.Success, false)));

		// The root is named after the concept argument, and a new element starts unreviewed, valid
		// and visible, with Items and every action list empty.
		return new XElement(
				concept,
				new XElement("Review", Velledex.CCS.InformationModel.Data.Constants.UidXml.BoolFalse),
				new XElement("Validity", Velledex.CCS.InformationModel.Data.Constants.UidXml.BoolTrue),
				new XElement("Visibility", Velledex.CCS.InformationModel.Data.Constants.UidXml.BoolTrue),
				label,
				help,
				new XElement("Items"),
				new XElement("PreEditActions"),
				new XElement("PostEditActions"),
				new XElement("PreReadActions"),
				new XElement("PostReadActions"),
				new XElement("PreWriteActions"),
				new XElement("PostWriteActions"),
				bookmark);
	}
	#endregion
	#region FindBlockElement

	public static XElement FindBlockElement(ConfigurationNode3 node, XDocument sourceXml)
	{
		XElement element = sourceXml.Element("DeviceDescription");
		BlockInfo blockInfo = node.BlockInformation;
		// A node that does not refer to a block gets the DeviceDescription root itself.
		if (blockInfo.IsReference)
		{
			// Descendants searches at any depth. Single throws unless exactly one Block has a
			// matching Index, and a Block without a numeric Index attribute also makes this throw.
			element = element.Descendants("Block").Where(block =>
			{
				uint blockIndex = uint.Parse(block.Attribute("Index").Value);
				return node.BlockInformation.Item.BlockIndex == blockIndex;
			}).Single();
		}
		return element;
	}
	#endregion
	#region TranslateMoniker

	public static TranslateMonikerResult TranslateMoniker(ConfigurationNode3 node, XElement sourceXml, ref AttributeReadInfo xmlDoc, CallContext callContext)
	{
		ReferenceIdentifier referenceIdentifier;
		// sourceXml must carry a SymbolName attribute; otherwise reading Value throws.
		string symbolName = sourceXml.Attribute("SymbolName").Value;
		BlockInfo blockInfo = node.BlockInformation;
		// The moniker is translated against the referenced block item's identifier when the node
		// refers to a block, and otherwise against the node's own configuration manager
		// identifier.
		if (blockInfo.IsReference)
		{
			blockInfo = node.BlockInformation;
			referenceIdentifier = ((Reference)blockInfo.Item).Identifier;
		}
		else
		{
			referenceIdentifier = ((IConfigurationNode)node).ConfigurationManager.Identifier;
		}

		IConfigurationManager configurationManager = ((IConfigurationNode)node).ConfigurationManager;
		TranslateMonikerSpecifier specifier = new TranslateMonikerSpecifier(referenceIdentifier, ((IConfigurationNode)node).WorkspaceHandle, symbolName, callContext);
		// The callback does nothing and End is called straight away, so the result is obtained
		// before this method returns.
		IAsyncResult asyncResult = configurationManager.BeginTranslateMoniker(specifier, result => { }, null);
		TranslateMonikerResult translateResult = ((IConfigurationNode)node).ConfigurationManager.EndTranslateMoniker(asyncResult);
		// The symbol name and identifier are recorded in the read info whatever the translation
		// result is.
		xmlDoc.Add(new IMonikerSubscription(symbolName, referenceIdentifier));
		return translateResult;
	}
	#endregion
	#region GetElementPath

	public static string GetElementPath(this XElement xe)
	{
		StringBuilder path = new StringBuilder();
		// Walks from the root down to xe, and each level contributes its index among its preceding
		// siblings. Example: the root, its third child and that child's first child give 0:2:0.
		foreach (XElement element in xe.AncestorsAndSelf().Reverse())
		{
			int position = element.ElementsBeforeSelf().Count();
			path.Append(position.ToString());
			path.Append(":");
		}
		// TrimEnd drops the trailing separator, so a lone root yields just 0.
		return path.ToString().TrimEnd(':');
	}
	#endregion
}
