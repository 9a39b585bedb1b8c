/*
 * Maps each supported layout format to one layout rule factory, built once in the constructor and
 * reused for every lookup, and falls back to the default factory for a format with no entry.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Implementations.Factories.LayoutRules;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.LayoutRuleProviders
{
    public class LayoutRuleFactoryProvider : ILayoutRuleFactoryProvider
    {
        /// <summary>
        /// Holds the seven formats registered below; the Default entry must stay, since the
        /// fallback lookup reads it unguarded.
        /// </summary>
        private readonly Dictionary<LayoutFormat, ILayoutRuleFactory> _layoutRuleFactories = new Dictionary<LayoutFormat, ILayoutRuleFactory>();

        public LayoutRuleFactoryProvider()
        {
            _layoutRuleFactories.Add(LayoutFormat.Cyvovan, new CyvovanLayoutRuleFactory());
            // This format is served by the legacy rule factory, not the Cyvovan one.
            _layoutRuleFactories.Add(LayoutFormat.CyvovanWithNoRowbreaksAfterNonInlineImage, new LegacyLayoutRuleFactory());
            _layoutRuleFactories.Add(LayoutFormat.Table, new TableLayoutRuleFactory());
            _layoutRuleFactories.Add(LayoutFormat.NonEddl, new NonEddlLayoutRuleFactory());
            _layoutRuleFactories.Add(LayoutFormat.WriteAsOne, new WriteAsOneLayoutRuleFactory());
            _layoutRuleFactories.Add(LayoutFormat.Default, new DefaultLayoutRuleFactory());
            _layoutRuleFactories.Add(LayoutFormat.CriticalParameters, new CriticalParametersLayoutRuleFactory());
        }

        public ILayoutRuleFactory GetLayoutRuleFactory(LayoutFormat layoutFormat)
        {
            ILayoutRuleFactory layoutRuleFactory;

            try
            {
                // A missing key makes the indexer throw, and the catch turns that into the Default
                // factory; for example, a format value outside the seven registered ones returns
                // the DefaultLayoutRuleFactory instance.
                layoutRuleFactory = _layoutRuleFactories[layoutFormat];
            }
            catch (Exception)
            {
                //Non supported type of layout. Fall back to Default.
                layoutRuleFactory = _layoutRuleFactories[LayoutFormat.Default];
            }

            return layoutRuleFactory;
        }
    }
}
