using System.Collections.Generic;

namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// static class holding random dictionaries
    /// </summary>
    public static class RendererDictionaries
    {
        /// <summary>
        /// This is a key name, not a colour entry.
        /// </summary>
        public const string Limits = "Limits";

        /// <summary>
        /// The setter is public, so other code can replace the whole palette. The list is also
        /// mutable and shared by every caller.
        /// </summary>
        public static List<string> ColorList { get; set; }


        /// <summary>
        /// The static constructor runs before the first access to any member, so ColorList is
        /// filled before anything can read it.
        /// </summary>
        static RendererDictionaries()
        {
            ColorList = new List<string>();
            //generating a list of colors
            PopulateColorList();
        }

        /// <summary>
        /// Populating different Colors based on search criterions
        /// </summary>       
        private static void PopulateColorList()
        {
            // Entries are six-digit RGB hex strings with no leading '#'. Their order is the order
            // in which colours are handed out.
            ColorList.Add("FF0000");//red
            ColorList.Add("008000");//Green
            ColorList.Add("0000FF");//Blue
            ColorList.Add("800080");//Purple
            ColorList.Add("FF00FF");//Fuchsia
            ColorList.Add("808000");//Olive
            ColorList.Add("800000");//Maroon
            ColorList.Add("000080");//Navy
            ColorList.Add("008080");//Teal
            ColorList.Add("FFA500");//Orange
            ColorList.Add("00FFFF");//Aqua
            ColorList.Add("00FF00");//Lime
            ColorList.Add("FFFF00");//Yellow
            ColorList.Add("808080");//Gray
            ColorList.Add("FFFFFF");//White
        }
    }
}
