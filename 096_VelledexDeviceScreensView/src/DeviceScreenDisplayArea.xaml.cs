/*
 * User control whose constructor only loads its layout defined in XAML.
 */
#nullable enable

using System.Windows.Controls;

namespace Velledex.DeviceScreens.View
{
  public partial class DeviceScreenDisplayArea : UserControl
  {
    public DeviceScreenDisplayArea()
    {
      InitializeComponent();
    }
  }
}
