/*
 * Reads the resource file mode entries from a device description XML document and checks which of
 * them are valid for a configuration block. WriteDocumentVersion first picks the XML scope: the
 * whole device, or the matching Block element for a referenced FF block. It then collects
 * StringInformation entries whose Value lies in 900–909, orders them by that value and passes them
 * to a protocol-specific check. Each check translates an entry's caption into a reference, reads
 * its Validity attribute and records a moniker subscription and a Validity entry in the read info.
 * HART yields the offset above 900 of the first valid entry, FF yields one bit per entry, and any
 * failed configuration call throws a StatusException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.Common.Data.ReferenceIdentifier;

public class ResourceFileModeProcessor : IDocumentVersionWriter
{
    /// <summary>
    /// Used only to warn about an unrecognised protocol.
    /// </summary>
    private readonly ILogger _logger;

    public ResourceFileModeProcessor(ILogger logger)
    {
        this._logger = logger;
    }

    #region ResourceFiles

    /// <summary>
    /// Returns 0 when no in-range entries exist or the protocol is neither FF nor HART; otherwise
    /// returns the result of the protocol-specific check. Protocol matching ignores case because
    /// both comparisons use ToUpper.
    /// </summary>
    public uint WriteDocumentVersion(ConfigurationNode3 blockNode, XDocument xdocument, CallContext context,
        ref AttributeReadInfo readInfo)
    {
        XElement device;
        XAttribute atrib;
        uint result = 0;
        device = xdocument.Element("DeviceDescription");
        atrib = device.Attribute("Protocol");
        string protocol = atrib.Value;

        if (protocol.ToUpper() == "FF")
        {
            BlockInfo blockInfo = blockNode.BlockInformation;
            if (blockInfo.IsReference)
            {
                // First throws InvalidOperationException if no Block carries a matching Index.
                // From here on, the string table is looked up under that Block instead of under
                // the device root.
                device = device.Descendants("Block").First(x => MatchesBlockIndex(x, blockNode));
            }
        }

        XElement stringTable;
        IEnumerable<XElement> stringInfo;

        // Element finds only a direct child of the current scope, so a StringTable nested deeper
        // is not found and the method returns 0.
        stringTable = device.Element("StringTable");
        stringInfo = new List<XElement>();

        if (stringTable != null)
        {
            // Descendants searches at any depth under the table; entries lacking Value or outside
            // the range are dropped by IsValueInRange.
            stringInfo = stringTable.Descendants("StringInformation").Where(IsValueInRange);
        }

        if (!stringInfo.Any())
        {
            return 0;
        }

        // Sorting by revision fixes the order in which the checks visit entries, for example
        // Values 905 and 901 are checked as 901 and then 905. The query is lazy, so the XML is
        // read again when a check enumerates it.
        IOrderedEnumerable<LabelledRevision> stringInfoOrdered = stringInfo.Select((x) =>
        {
            LabelledRevision item = new LabelledRevision();
            item.SetRevision(uint.Parse(x.Attribute("Value").Value));
            item.SetLabel(x.Attribute("Caption").Value);
            return item;
        }).OrderBy((x) => x.GetRevision());

        switch (protocol.ToUpper())
        {
            case "FF":
                result = CheckResourceFilesFf(blockNode, context, readInfo, stringInfoOrdered);
                break;
            case "HART":
                result = CheckResourceFilesHart(blockNode, context, readInfo, stringInfoOrdered);
                break;
            // Leaves result at its initial 0 after logging the device's system id.
            default:
                _logger.Log(new LogEntry($"Unknown protocol for Resource File Mode support {protocol}, for device: {((IConfigurationNode)blockNode).AccessControlNode.SystemId}", new List<string>(){"Information Model","ResourceFiles"}, null, TraceEventType.Warning));
                break;
        }

        return result;
    }

    /// <summary>
    /// Entries are checked in ascending order and the loop stops at the first valid one, so later
    /// entries get no subscription or Validity record.
    /// </summary>
    private static uint CheckResourceFilesHart(ConfigurationNode3 block, CallContext callContext, AttributeReadInfo readInfo, IOrderedEnumerable<LabelledRevision> stringInfos)
    {
        IConfigurationNode blockNode = block;
        List<AttributeSpecifier> attribs = new List<AttributeSpecifier>() { new AttributeSpecifier(AttributeNameEnum.Validity)};
        ReferenceRecord supportedMode = null;
        foreach (var stringInfo in stringInfos)
        {
            // Calling End straight after Begin waits for each request, so every moniker is
            // resolved one at a time. HART monikers are resolved relative to the configuration
            // manager identifier.
            IAsyncResult translateMonikerAsyncResult = blockNode.ConfigurationManager.BeginTranslateMoniker(new TranslateMonikerSpecifier(blockNode.ConfigurationManager.Identifier, blockNode.WorkspaceHandle, stringInfo.GetLabel(), callContext), r => { },
                null);
            var transMonikerResult = blockNode.ConfigurationManager.EndTranslateMoniker(translateMonikerAsyncResult);
            if (!transMonikerResult.Status.IsSuccessful)
            {
                throw new StatusException(transMonikerResult.Status, $"Error translating moniker: {stringInfo.GetLabel()}, Device: {blockNode.AccessControlNode.SystemId}");
            }

            ReferenceRecord record = new ReferenceRecord();
            record.SetTitle(stringInfo.GetLabel());
            record.SetVersion(stringInfo.GetRevision());
            record.SetIdentifier(transMonikerResult.Reference.Identifier);

            GetAttributesSpecifier getAttributesSpecifier =
                new GetAttributesSpecifier((DdItemReferenceIdentifier)record.GetIdentifier(), blockNode.WorkspaceHandle, attribs, callContext);
            IAsyncResult getAttributesAsyncResult = blockNode.ConfigurationManager.BeginGetAttributes(getAttributesSpecifier, r => { },null);
            var getAttribsResult = blockNode.ConfigurationManager.EndGetAttributes(getAttributesAsyncResult);
            if (!getAttribsResult.Status.IsSuccessful)
            {
                throw new StatusException(getAttribsResult.Status, $"Error Fetching validity attribute for id: {transMonikerResult.Reference.Identifier}, Device: {blockNode.AccessControlNode.SystemId}");
            }
            // Only Validity was requested, so the first result is its value. A non-bool value is
            // treated the same as a failed status.
            var attribRes = getAttribsResult.AttributeResults.First();
            if (!attribRes.Status.IsSuccessful || !(attribRes.Value is bool))
            {
                throw new StatusException(attribRes.Status, $"Error Fetching validity attribute or invalid return for id: {transMonikerResult.Reference.Identifier}, Device: {blockNode.AccessControlNode.SystemId}");
            }

            // Both records are added only after the lookups succeed, and they are added whether
            // the entry turns out valid or not.
            readInfo.Add(new IMonikerSubscription(stringInfo.GetLabel(), blockNode.ConfigurationManager.Identifier));
            readInfo.Add(new AttributeFailure(AttributeNameEnum.Validity, (DdItemReferenceIdentifier)record.GetIdentifier()));

            if ((bool) attribRes.Value)
            {
                supportedMode = record;
                break;
            }
        }

        if (supportedMode == null)
        {
            return 0;
        }
        // The range filter keeps Value between 900 and 909, so the result is 0–9. For example, a
        // first valid entry at 903 gives 3.
        return supportedMode.GetVersion() - 900u;
    }

    /// <summary>
    /// Unlike the HART check, this method visits every entry and combines the validity results into
    /// a bit set.
    /// </summary>
    private static uint CheckResourceFilesFf(ConfigurationNode3 block, CallContext callContext, AttributeReadInfo readInfo, IOrderedEnumerable<LabelledRevision> modeParams)
    {
        if (modeParams == null)
        {
            throw new ArgumentNullException("modeParams");
        }

        IConfigurationNode blockNode = block;
        List<AttributeSpecifier> attribs = new List<AttributeSpecifier>() { new AttributeSpecifier(AttributeNameEnum.Validity) };
        uint supportedModes = 0;
        // Bit 0 stands for the first entry in ascending Value order, bit 1 for the second, and so
        // on.
        uint bitmask = 0x1u;
        foreach (var stringInfo in modeParams)
        {
            ReferenceIdentifier modesParams;
            BlockInfo blockInfo = block.BlockInformation;
            // For a reference block, monikers are resolved relative to its referenced item;
            // otherwise they are resolved relative to the configuration manager.
            if (blockInfo.IsReference)
            {
                blockInfo = block.BlockInformation;
                modesParams = ((Reference)blockInfo.Item).Identifier;
            }
            else
            {
                modesParams = blockNode.ConfigurationManager.Identifier;
            }

            IAsyncResult asyncResult = blockNode.ConfigurationManager.BeginTranslateMoniker(new TranslateMonikerSpecifier(modesParams, blockNode.WorkspaceHandle, stringInfo.GetLabel(), callContext), r => { }, null);
            var transMonikerResult = blockNode.ConfigurationManager.EndTranslateMoniker(asyncResult);
            if (!transMonikerResult.Status.IsSuccessful)
            {
                throw new StatusException(transMonikerResult.Status, $"Error translating moniker: {stringInfo.GetLabel()}, Device: {blockNode.AccessControlNode.SystemId}");
            }

            ReferenceRecord record = new ReferenceRecord();
            record.SetTitle(stringInfo.GetLabel());
            record.SetVersion(stringInfo.GetRevision());
            record.SetIdentifier(transMonikerResult.Reference.Identifier);

            GetAttributesSpecifier getAttributesSpecifier = new GetAttributesSpecifier((DdItemReferenceIdentifier)record.GetIdentifier(), blockNode.WorkspaceHandle, attribs, callContext);
            asyncResult = blockNode.ConfigurationManager.BeginGetAttributes(getAttributesSpecifier, r => { }, null);
            var getAttribsResult = blockNode.ConfigurationManager.EndGetAttributes(asyncResult);
            
            if (!getAttribsResult.Status.IsSuccessful)
            {
                throw new StatusException(getAttribsResult.Status, $"Error Fetching validity attribute for id: {transMonikerResult.Reference.Identifier}, Device: {blockNode.AccessControlNode.SystemId}");
            }
            var attribRes = getAttribsResult.AttributeResults.First();
            if (!attribRes.Status.IsSuccessful || !(attribRes.Value is bool))
            {
                throw new StatusException(attribRes.Status, $"Error Fetching validity attribute or invalid return for id: {transMonikerResult.Reference.Identifier}, Device: {blockNode.AccessControlNode.SystemId}");
            }

            blockInfo = block.BlockInformation;
            readInfo.Add(new IMonikerSubscription(stringInfo.GetLabel(), ((Reference)blockInfo.Item).Identifier));
            readInfo.Add(new AttributeFailure(AttributeNameEnum.Validity, (DdItemReferenceIdentifier)record.GetIdentifier()));

            // A valid entry sets the bit for its position in the sequence.
            if ((bool)attribRes.Value)
            {
                supportedModes |= bitmask;
            }
            // The shift runs for every entry, valid or not, so positions follow order rather than
            // Value minus 900. For example, entries 900 and 902 that are both valid give 3, not 5.
            bitmask <<= 1;
        }
        return supportedModes;
    }

    /// <summary>
    /// Compares the element's Index attribute with the block item's BlockIndex. An element without
    /// Index never matches, and a non-numeric Index makes uint.Parse throw.
    /// </summary>
    private static bool MatchesBlockIndex(XElement element, ConfigurationNode3 block)
    {
        if (element.Attribute("Index") == null)
        {
            return false;
        }
        uint index = uint.Parse(element.Attribute("Index").Value);
        BlockInfo blockInfo = block.BlockInformation;
        return index == blockInfo.Item.BlockIndex;
    }

    /// <summary>
    /// Keeps entries whose Value is 900 through 909 inclusive. A missing Value excludes the entry,
    /// and a non-numeric Value makes uint.Parse throw.
    /// </summary>
    private static bool IsValueInRange(XElement p)
    {
        XAttribute valueAttribute = p.Attribute("Value");
        if (valueAttribute == null)
        {
            return false;
        }
        uint value = uint.Parse(valueAttribute.Value);
        return value >= 900 && value < 910;
    }
    #endregion
}
