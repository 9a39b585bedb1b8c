/*
 * Model specifier that holds one IView in a public field, set by the constructor and still
 * writable afterwards.
 */
namespace Velledex.CCS.Client.Interfaces.Specifiers
{
    public class TopLevelFunctionalGroupAliasViewSpecifier : IModelSpecifier
    {
        public IView View;

        public TopLevelFunctionalGroupAliasViewSpecifier(IView view)
        {
            View = view;
        }
    }
}
