/*
 * Bundles ten factory and converter services into one object so they can be handed around
 * together. The constructor copies each argument into its matching property, and callers read them
 * through the getters. Only the constructor assigns these properties, so each value stays as it
 * was when the bundle was built.
 */
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;

namespace Velledex.CCS.Client.Bootstrapping
{
    public class FactoryCollection
    {
        /// <summary>
        /// Arguments are stored exactly as given, with no null checks, so a null passed here only
        /// shows up later when a caller uses that property.
        /// </summary>
        public FactoryCollection(IUnitRelationFactory unitRelationFactory, IRefreshRelationFactory refreshRelationFactory,
            ITopLevelFunctionalGroupFactory topLevelFunctionalGroupFactory, IParameterFactory parameterFactory, IBlockFactory blockFactory,
            IBaseTFactory baseTFactory, IUidResultConverter uidResultConverter, IImageFactory imageFactory, IDdTemplateFactory ddTemplateFactory, IActionFactory actionFactory)
        {
            UnitRelationFactory = unitRelationFactory;
            RefreshRelationFactory = refreshRelationFactory;
            TopLevelFunctionalGroupFactory = topLevelFunctionalGroupFactory;
            ParameterFactory = parameterFactory;
            BlockFactory = blockFactory;
            BaseTFactory = baseTFactory;
            UidResultConverter = uidResultConverter;
            ImageFactory = imageFactory;
            DDTemplateFactory = ddTemplateFactory;
            ActionFactory = actionFactory;
        }

        /// <summary>
        /// The setter is private, so outside code can read a factory but cannot replace it.
        /// </summary>
        public IUnitRelationFactory UnitRelationFactory { get; private set; }

        public IRefreshRelationFactory RefreshRelationFactory { get; private set; }

        public ITopLevelFunctionalGroupFactory TopLevelFunctionalGroupFactory { get; private set; }

        public IParameterFactory ParameterFactory { get; private set; }

        public IBlockFactory BlockFactory { get; private set; }

        public IBaseTFactory BaseTFactory { get; private set; }

        public IUidResultConverter UidResultConverter { get; private set; }

        public IImageFactory ImageFactory { get; private set; }

        public IDdTemplateFactory DDTemplateFactory { get; private set; }

        public IDdTemplateFactory DdTemplateFactory { get; private set; }

        public IActionFactory ActionFactory { get; private set; }
    }
}
