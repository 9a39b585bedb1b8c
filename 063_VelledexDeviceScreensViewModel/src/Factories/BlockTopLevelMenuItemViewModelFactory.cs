/*
 * Declares a public class holding only an empty parameterless constructor.
 */
namespace Velledex.DeviceScreens.ViewModel.Factories
{
    public class BlockTopLevelMenuItemViewModelFactory
    {
        public BlockTopLevelMenuItemViewModelFactory()
        {

        }
    }
}
