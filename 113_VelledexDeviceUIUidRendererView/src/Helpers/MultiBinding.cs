/*
 * Adds constructors to the WPF MultiBinding that fill Bindings with the given bindings in argument
 * order, so a multi-binding can be built in one expression.
 */
using System.Windows.Data;

namespace Velledex.DeviceUI.UidRenderer.View.Helpers
{
  public class MultiBinding : System.Windows.Data.MultiBinding
  {
    public MultiBinding(params BindingBase[] bindings)
    {
      foreach (BindingBase binding in bindings)
      {
        this.Bindings.Add(binding);
      }
    }

    public MultiBinding(BindingBase b1, BindingBase b2)
    {
      Bindings.Add(b1);
      Bindings.Add(b2);
    }
  }
}
