using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Velledex.CCS.Common.Data.BlockInfoManager;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.HsiServices.Interfaces;

namespace DeviceHost
{
    using BlockInfo = Velledex.CCS.Common.Data.BlockInfoManager.BlockInfo;

    /// <summary>
    /// The host's settings file (DeviceHost.settings.xml): the log folder (relative to the file), the configuration settings, the
    /// information model's validity and sub-UID rules, and for each HSI its sid, provider type, typed configuration values and the devices it serves with their typed settings.
    /// A value is written as &lt;Value Key="..." Type="Int32|Byte|UInt32|Boolean|String|Byte[]"&gt;text&lt;/Value&gt; (Byte[] in hex); the
    /// readers cast stored values directly, so each value gets the exact type its reader asks for.
    /// </summary>
    public class DeviceHostSettings
    {
        public string LogFolder { get; set; }

        /// <summary>Attributes of the ConfigurationSettings element, by property name.</summary>
        public IDictionary<string, string> ConfigurationValues { get; set; }

        public IList<HsiSettings> Hsis { get; set; }

        /// <summary>Whether the information model adds the items the description marks invalid (InformationModel AddInvalidItems).</summary>
        public bool AddInvalidItems { get; set; }

        /// <summary>The UID types the information model shows as sub-UIDs (InformationModel SubUids, UidType names).</summary>
        public IList<UidType> SubUidTypes { get; set; } = new List<UidType>();

        public IEnumerable<DeviceSettings> Devices => Hsis.SelectMany(h => h.Devices);

        /// <summary>The system ids of the host's conventional devices (ConventionalDevice elements), which have no communication and no description.</summary>
        public IList<string> ConventionalDevices { get; set; } = new List<string>();

        /// <summary>
        /// The host's device templates (Template elements): a template's system id, and as for a device its protocol, manufacturer
        /// id (hex) and device description (relative to the settings file), which the configuration engine asks of the host.
        /// </summary>
        public IList<DeviceSettings> Templates { get; set; } = new List<DeviceSettings>();

        public static DeviceHostSettings Load(string path)
        {
            var root = XDocument.Load(path).Root;
            return new DeviceHostSettings
            {
                LogFolder = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), (string)root.Element("Log")?.Attribute("Folder") ?? string.Empty),
                ConfigurationValues = (root.Element("ConfigurationSettings")?.Attributes() ?? Enumerable.Empty<XAttribute>())
                    .ToDictionary(a => a.Name.LocalName, a => a.Value),
                Hsis = root.Elements("Hsi").Select(h => ReadHsi(h, Path.GetDirectoryName(Path.GetFullPath(path)))).ToList(),
                Templates = root.Elements("Template").Select(t => new DeviceSettings
                {
                    Id = (string)t.Attribute("Id"), Protocol = (string)t.Attribute("Protocol"),
                    ManufacturerId = t.Attribute("ManufacturerId") == null ? 0u : Convert.ToUInt32((string)t.Attribute("ManufacturerId"), 16),
                    Description = t.Attribute("Description") == null ? null : Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), (string)t.Attribute("Description"))
                }).ToList(),
                ConventionalDevices = root.Elements("ConventionalDevice").Select(d => (string)d.Attribute("Id")).ToList(),
                AddInvalidItems = (bool?)root.Element("InformationModel")?.Attribute("AddInvalidItems") ?? false,
                SubUidTypes = ((string)root.Element("InformationModel")?.Attribute("SubUids") ?? string.Empty)
                    .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(t => (UidType)Enum.Parse(typeof(UidType), t)).ToList()
            };
        }

        private static HsiSettings ReadHsi(XElement hsi, string folder)
        {
            var settings = new HsiSettings
            {
                Sid = (string)hsi.Attribute("Sid"),
                ProviderType = Type.GetType((string)hsi.Attribute("Provider"), true),
                Values = new HsiConfigurationData()
            };
            ReadValues(hsi, settings.Values);
            settings.Devices = hsi.Elements("Device").Select(d =>
            {
                var device = new DeviceSettings
                {
                    Id = (string)d.Attribute("Id"), HsiSid = settings.Sid, Settings = new CommSettingsResult(),
                    Protocol = (string)d.Attribute("Protocol"),
                    ManufacturerId = d.Attribute("ManufacturerId") == null ? 0u : Convert.ToUInt32((string)d.Attribute("ManufacturerId"), 16),
                    Description = d.Attribute("Description") == null ? null : Path.Combine(folder, (string)d.Attribute("Description")),
                    ResourceFile = d.Attribute("ResourceFile") == null ? null : Path.Combine(folder, (string)d.Attribute("ResourceFile")),
                    Blocks = d.Elements("Block").Select(ReadBlock).ToList()
                };
                ReadValues(d, device.Settings);
                return device;
            }).ToList();
            return settings;
        }

        /// <summary>
        /// A block of an FF device: &lt;Block Index="1000" Type="Resource" Profile="0133" ItemId="80010001" Tag="RESOURCE"/&gt;
        /// (Index the block's object-dictionary index, Type a BlockTypeEnum name, Profile and ItemId, the block's item id
        /// in the description, in hex).
        /// </summary>
        private static BlockInfo ReadBlock(XElement block) =>
            new BlockInfo(Convert.ToUInt32((string)block.Attribute("Index")), (BlockTypeEnum)Enum.Parse(typeof(BlockTypeEnum), (string)block.Attribute("Type")),
                Convert.ToUInt32((string)block.Attribute("Profile"), 16),
                new CharacteristicsRecord
                {
                    Tag = (string)block.Attribute("Tag"), DDItemId = Convert.ToUInt32((string)block.Attribute("ItemId"), 16),
                    Profile = Convert.ToUInt16((string)block.Attribute("Profile"), 16)
                });

        private static void ReadValues(XElement element, IDictionary<string, object> values)
        {
            foreach (var value in element.Elements("Value"))
            {
                var type = Type.GetType("System." + (string)value.Attribute("Type"), true);
                values[(string)value.Attribute("Key")] = type == typeof(byte[])
                    ? Enumerable.Range(0, value.Value.Length / 2).Select(i => Convert.ToByte(value.Value.Substring(i * 2, 2), 16)).ToArray()
                    : Convert.ChangeType(value.Value, type, CultureInfo.InvariantCulture);
            }
        }
    }

    /// <summary>One HSI instance: which provider type creates it, its configuration and the devices it serves.</summary>
    public class HsiSettings
    {
        public string Sid { get; set; }

        public Type ProviderType { get; set; }

        public HsiConfigurationData Values { get; set; }

        public IList<DeviceSettings> Devices { get; set; }
    }

    /// <summary>
    /// One device: its system id, the sid of the HSI serving it and its communication settings; for the configuration
    /// engine its protocol (HART, FF or GPE), manufacturer id (hex) and the path of its device description (relative to the
    /// settings file), for the information model the path of its resource file (ResourceFile, relative to the settings file),
    /// each an attribute of the Device element, and an FF device's blocks (Block elements).
    /// </summary>
    public class DeviceSettings
    {
        public string Id { get; set; }

        public string HsiSid { get; set; }

        public CommSettingsResult Settings { get; set; }

        public string Protocol { get; set; }

        public uint ManufacturerId { get; set; }

        public string Description { get; set; }

        /// <summary>The path of the device's resource file (its displays), relative to the settings file; null if it has none.</summary>
        public string ResourceFile { get; set; }

        public IList<BlockInfo> Blocks { get; set; } = new List<BlockInfo>();
    }
}
