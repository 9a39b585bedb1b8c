/*
 * Holds three static, publicly mutable string lists that group manufacturer entries; the empty
 * constructor adds nothing, so callers read the lists directly from the type.
 */
using System.Collections.Generic;

namespace AMSDeviceConfigurator.ManufacturerType
{
    public class VelledexManufacturerType
    {
        public VelledexManufacturerType() { }

        /// <summary>
        /// Entries are six-character uppercase hex strings, so a Contains check against them is
        /// case-sensitive.
        /// </summary>
        public static List<string> HartList = new List<string>() { "00601A", "00000D", "000013", "000099", "00001F", "00003B", "00600E", "0000E1", "000026", "00002E", "00004F", "006014", "006060", "00606D", "00008C", "00000A", "0000DB", "0060FF", "0000B7", "00614D", "006072" };

        public static List<string> FfList = new List<string>() { "41434C", "0B87A3", "468253", "005100", "000310", "001151", "524149", "545758", "564144", "002000", "465253", "435349", "4E554D", "424946" };

        /// <summary>
        /// Unlike the other two lists, this one holds a plain name rather than a hex code.
        /// </summary>
        public static List<string> GpeList = new List<string>() { "Micro Motion" };
    }
}
