/*
 * Edit mode states valued by position, from None at 0 to Aborting at 3.
 */
namespace Velledex.CCS.Common.Data
{
    public enum EditModeState
    {
        None,
        Editing,
        Exiting,
        Aborting
    }
}
