/*
 * Stands in where no UID exists: Uid always returns null, since the readonly field is only ever
 * set to null, and Initialize does nothing.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceUI.Compare.Interfaces;

namespace Velledex.DeviceUI.Compare.Implementation.Models
{
  public class EmptyUidModel : IUidBaseWrapper
  {
    private readonly IUidBase _uid;

    public IUidBase Uid => this._uid;

    public EmptyUidModel() => this._uid = (IUidBase) null;

    public void Initialize()
    {
    }
  }
}
