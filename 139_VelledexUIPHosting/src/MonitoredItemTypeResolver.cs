using System;

namespace Velledex.UIPHosting
{
    ///<summary>
    /// The MonitoredItemTypeResolver class is resposible for parsing out the node path and create a MonitoredItemType.
    ///</summary>
    public static class MonitoredItemTypeResolver
    {
        ///<summary>
        /// The NodePathItemTypeSeparator determines where node path string parsing/splitting should take place.
        ///</summary>
        public const string NodePathItemTypeSeparator = "|";

        ///<summary>
        /// The GetMonitoredItemType function returns a MonitoredItemType created from the nodePath string.
        ///</summary>
        public static MonitoredItemTypeEnum GetMonitoredItemType(string nodePath)
        {
            MonitoredItemTypeEnum monitoredItemType;

            // Checked first, so a path ending in "/UID" is Uid even if it also holds the
            // separator. A null nodePath throws here.
            if (nodePath.Trim().EndsWith("/UID"))
            {
                monitoredItemType = MonitoredItemTypeEnum.Uid;
            }
            else if (nodePath.Contains(NodePathItemTypeSeparator))
            {
                var nodePathTextMonitoredItemType = nodePath.Split(NodePathItemTypeSeparator.ToCharArray());
                // The text after the first "|" must exactly match an enum member name, case
                // included, or Enum.Parse throws; "Dev/P|Generic" gives Generic.
                monitoredItemType = (MonitoredItemTypeEnum)Enum.Parse(typeof(MonitoredItemTypeEnum),nodePathTextMonitoredItemType[1]);
            }
            else
            {
                monitoredItemType = MonitoredItemTypeEnum.Generic;
            }

            return monitoredItemType;
        }

        public static string GetBrowsePathWithNoRoot(string nodePath)
        {
            string newPath = nodePath;
            // remove the Root prefix if it exists
            if (nodePath.StartsWith("Root", StringComparison.Ordinal) || nodePath.StartsWith("/Root", StringComparison.Ordinal))
            {
                var pathParser = new string[]{"Root"};
                // Keeps all the text after the leading "Root" or "/Root" (the information model's
                // browse paths), including any later "Root":
                // "Root/Dev/P|Generic" becomes "/Dev/P|Generic".
                newPath = newPath.Split(pathParser, 2, StringSplitOptions.None)[1];
            }
            // remove the item type part
            if (nodePath.Contains(NodePathItemTypeSeparator))
            {
                var parsedNodePath = newPath.Split(NodePathItemTypeSeparator.ToCharArray());
                // Drops the item type suffix: "/Dev/P|Generic" becomes "/Dev/P".
                newPath = parsedNodePath[0];
            }
            return newPath;
        }
    }
}
