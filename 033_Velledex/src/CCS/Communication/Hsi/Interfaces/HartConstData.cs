/*
 * Holds HART framing constants: the preamble byte and minimum preamble count, delimiter bytes for
 * each direction, maximum message size, the status codes 0x20 to 0x24, and two configuration key
 * names.
 */
namespace Velledex.CCS.Communication.Hsi.Interfaces
{
    public static class HartConstData
    {
        //Some ASCII constants
        //https://www.rapidtables.com/code/text/ascii-table.html
        //Delimeter codes
        public static byte Preamble = 0xff;
        public const string MinPreambles = "MinPreambles";
        /// <summary>
        /// These fields are static but neither const nor readonly, so an assignment anywhere
        /// changes the value for every caller in the process.
        /// </summary>
        public static uint MinPreambleCount = 3;
        public static byte LfMasterToSlave = 0x82;
        public static byte SfMasterToSlave = 0x02;
        public static byte LfSlaveToMaster = 0x86;
        public static byte SfSlaveToMaster = 0x06;
        public static int MaxHartMessageSize = 256; // Per HART spec

        //Special Status codes
        //http://www.fieldcommgroup.org/technologies/hart/familypages/hart_physical_layer_family/hart_modem_static_information
        public const byte Busy = 0x20; //32
        /// <summary>
        /// These status bytes share their names with the HartCompletion members Busy through
        /// DRConflict.
        /// </summary>
        public const byte DRInitiated = 0x21; //33
        public const byte DRRunning = 0x22; //34
        public const byte DRDead = 0x23; //35
        public const byte DRConflict = 0x24; //36

        //Short and Long Address Constants
        public static int DeviceIdLength = 5;
        public static byte PrimaryMasterBit = 0x80;
        //Use Short Frame for Communications
        public const string UseShortFrame = "UseShortFrame";
    }
}
