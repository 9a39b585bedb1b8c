/*
 * Standard MIB object indexes run from 0 to 13, and MsiLast is 14, the count of those indexes.
 */
namespace Velledex.CdbServices.FfLib.Interfaces
{
    public enum MibStandardIndexesEnum
    {
        MsiVcrList = 0,
        MsiStkMgn,
        MsiDlmeBasic,
        MsiNffBasic,
        MsiDlmeLinkMaster,
        MsiSmAgent,
        MsiSmSyncSched,
        MsiSmAddrAssign,
        MsiSmVfdList,
        MsiSmFbSched,
        MsiDlmeLinkSched,
        MsiSmDirectoryObject,
        MsiDlmeBridge,
        MsiPlmeBasic,
        MsiLast,

        // Other spellings the callers use for the members above.
        LinkMasterCapability = MsiDlmeLinkMaster,
        /// <summary>
        /// Both of these spellings resolve to MsiDlmeLinkMaster, value 4, rather than to separate
        /// indexes.
        /// </summary>
        DlmeVfdInformation = MsiDlmeLinkMaster
    }
}
