namespace Velledex.CCS.Configuration.EddWrapperSupport.Parameter {
    using Velledex.CCS.Common.Data.ReferenceIdentifier;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Decides whether a device-description item type is an editable parameter; only Variable, Real,
    /// Integer, Unsigned and Enumerated qualify.
    /// </summary>
    public class ParameterTypeResolver : IParameterTypeResolver {
        static ParameterTypeResolver() {
            Parameters = new List<ItemTypeEnum> {
            ItemTypeEnum.Variable,
            ItemTypeEnum.Real,
            ItemTypeEnum.Integer,
            ItemTypeEnum.Unsigned,
            ItemTypeEnum.Enumerated};
        }

        public bool IsParameterType(ItemTypeEnum itemType) {
            // Any other item type returns false, so adding a parameter kind means extending the
            // static list.
            return Parameters.Any(it => itemType == it);
        }

        private static readonly IEnumerable<ItemTypeEnum> Parameters;
    }
}
