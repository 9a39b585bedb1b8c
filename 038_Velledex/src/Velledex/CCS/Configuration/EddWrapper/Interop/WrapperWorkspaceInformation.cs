/*
 * Passes a block instance, call handle and maximum age as one unit.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Velledex.CCS.Configuration.EddWrapper.Interop
{
    /// <summary>
    /// Three four-byte fields packed on four bytes give a 12-byte layout without padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    [DebuggerDisplay("BlockInstance = {BlockInstance}, callHandle = {callHandle}, wsMaxAge = {wsMaxAge}")]
    public ref struct WrapperWorkspaceInformation
    {
        public int BlockInstance;
    public uint callHandle;
    public uint wsMaxAge;
    }
}
