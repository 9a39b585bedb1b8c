/*
 * Package identifier values for signal packages, stored as ushort.
 */
namespace Velledex.CdbServices.QF.Event.Signal.Package
{
    enum ID_DB : ushort
    { 
        JOE=1
    }
}
