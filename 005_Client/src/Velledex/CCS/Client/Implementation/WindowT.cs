/*
 * Adds no members, giving Window elements a distinct type that carries everything LayoutT defines.
 */
namespace Velledex.CCS.Client.Implementation {
    using System.Xml.Serialization;
    
    
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class WindowT : LayoutT {
    }
}
