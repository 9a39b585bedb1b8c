/*
 * Model specifier that holds one IBlock in a public field, set by the constructor and still
 * writable afterwards.
 */
namespace Velledex.CCS.Client.Interfaces.Specifiers
{
    public class TopLevelFunctionalGroupAliasBlockSpecifier : IModelSpecifier
    {
        public IBlock Block;

        public TopLevelFunctionalGroupAliasBlockSpecifier(IBlock block)
        {
            Block = block;
        }
    }
}
