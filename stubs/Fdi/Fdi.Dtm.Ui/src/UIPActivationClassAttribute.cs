// Stand-in for Fdi.Dtm.Ui.UIPActivationClassAttribute (FDI host libraries): marks the class in a UIP
// plug-in assembly that the host creates as the UIP's entry (the host looks the type up by this attribute).
using System;

namespace Fdi.Dtm.Ui
{
    // AllowMultiple: a UIP whose entry class is split over partial files may carry the attribute on more than one piece.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class UIPActivationClassAttribute : Attribute
    {
    }
}
