/*
 * Declares GraphT as a serializable SubUidElementT subclass that adds no members, with
 * missing-documentation warning 1591 suppressed.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
#pragma warning disable 1591

namespace Velledex.CCS.Client.Implementation
{
    [Serializable()]
    [DebuggerStepThrough()]
    [DesignerCategoryAttribute("code")]
    public class GraphT : SubUidElementT
    {

    }

}
#pragma warning restore 1591
