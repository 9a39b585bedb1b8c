using System;

namespace Velledex.CCS.Configuration.Constants
{
    /// <summary>
    /// Fields are static readonly rather than const, so callers read them at run time and pick up
    /// changed values without being rebuilt.
    /// </summary>
    public static class ConfigConstants
    {
        public static readonly uint Version = 0;

        public static readonly string CommandStart = "CommandStart";
        public static readonly string CommandEnd = "CommandEnd";

        public static readonly uint HashValueOffset = 3;

        /// <summary>
        /// With these values the field table spans 162 - 152 = 10 units.
        /// </summary>
        public static readonly uint FieldTableBeginOffset = 152;
        public static readonly uint FieldTableEndOffset = 162;

        public static readonly uint ErrorSub_NotExist = 0x8002017A;

        /// <summary>
        /// Item id of the HART status item that follows the response code (150) and the device
        /// status (151) in every reply.
        /// </summary>
        public static readonly uint DeviceSpecificCommandCode = 152;

        /// <summary>
        /// Item id, in the device description, of the HART configuration change counter variable,
        /// which commands 0 and 38 return.
        /// </summary>
        public static readonly uint ConfigChangeCounterReferenceId = 0x400E;

        /// <summary>
        /// The configuration change counter as the HART command service names it.
        /// </summary>
        public static readonly uint mCurrentConfigurationCounter = ConfigChangeCounterReferenceId;

        /// <summary>
        /// HART command 38, Reset Configuration Changed Flag, which returns the counter.
        /// </summary>
        public static readonly uint mCurrentConfigurationCounterCommandNumber = 38;

        /// <summary>
        /// Item id, in the device description, of the HART extended device status variable, which
        /// command 0 returns.
        /// </summary>
        public static readonly uint mExtendedDeviceStatusId = 0x400F;

        /// <summary>
        /// Item id, in the device description, of the FF configuration change counter, a block's
        /// static revision (ST_REV), which every block holds and raises on each change of a static
        /// parameter.
        /// </summary>
        public static readonly uint CONFIG_CHANGE_COUNTER_ITEM_ID = 0x80020001;

        /// <summary>
        /// The FF configuration change counter as the FF communication handler names it: the
        /// parameter a block's reference resolves to for its counter.
        /// </summary>
        public static readonly uint ItemId_Attr_Generalenum_member = CONFIG_CHANGE_COUNTER_ITEM_ID;

        public static readonly uint BlockIdOffset = 207;
        public static readonly uint FieldCount = 38;

        /// <summary>
        /// The text is '|'-separated: an untagged default first, then language code and text in
        /// pairs, so a translation containing '|' would shift every later pair.
        /// </summary>
        public static readonly string NoHelpAvailable = @"No Help Available|de|Keine Hilfe verfügbar|ja|ﾍﾙﾌﾟが利用できません|ru|Справка отсутствует|zh|没有帮助可用|fr|Aide indisponible|pt|Nenhuma ajuda disponível";
        public static readonly string NoLabelAvailable = @"No Label Available|de|Kein Kennzeichen verfügbar|ja|ﾗﾍﾞﾙが利用できません|ru|Метка отсутствует|zh|没有标签可用|fr|Etiquette indisponible|pt|Nenhum rótulo disponível";

        public static readonly string DeviceIcon = "device_icon";

        public static readonly string BlkIdString = @"BlkId";
        public static readonly string ElementString = @"Element";
        public static readonly string MemberString = @"Member";
        public static readonly string ItemArrayString = @"Itemarray";
        public static readonly string DIGVAL_RECORD = "DIGVAL_RECORD";

        /// <summary>
        /// The call handle the call context manager never issues; 0 stands for no call.
        /// </summary>
        public static readonly uint ReservedCallHandle = 0;

        /// <summary>
        /// The most choices a UID selection menu may have to be sent to the user interface; no
        /// smaller limit is known, so every menu is sent.
        /// </summary>
        public static readonly int MaxNumberOfMenuItems = int.MaxValue;
    }
}
