using System.Collections.Generic;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.BulkEdit.Implementation.Factories;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.BulkEdit.Implementation.Layout
{
    /// <summary>
    /// Represents the layout rule factory provider
    /// </summary>
    public class BulkEditLayoutRuleFactoryProvider : ILayoutRuleFactoryProvider
    {
        #region Fields

        /// <summary>
        /// Hold the dictionary of the layouts and rules
        /// </summary>
        private readonly Dictionary<LayoutFormat, ILayoutRuleFactory> _layouts = new Dictionary<LayoutFormat, ILayoutRuleFactory>();

        #endregion

        #region Constructor(s)

        /// <summary>
        /// Initializes a new instance of the <see cref="BulkEditLayoutRuleFactoryProvider"/> class.
        /// </summary>
        public BulkEditLayoutRuleFactoryProvider()
        {
            // Populate the collection
            _layouts.Add(LayoutFormat.Cyvovan, new BulkEditCyvovanLayoutRuleFactory());
            // Each format maps to one factory, and Add throws if a key is added twice. Legacy gets
            // its own factory so its row-break behaviour differs from plain CYVOVAN.
            _layouts.Add(LayoutFormat.CyvovanWithNoRowbreaksAfterNonInlineImage, new BulkEditLegacyLayoutRuleFactory());
            _layouts.Add(LayoutFormat.Table, new BulkEditTableLayoutRuleFactory());
            _layouts.Add(LayoutFormat.NonEddl, new BulkEditNonEddlLayoutRuleFactory());
            _layouts.Add(LayoutFormat.WriteAsOne, new BulkEditWriteAsOneLayoutRuleFactory());
            // This entry must stay registered, because the lookup below falls back to it and would
            // throw if Default were missing.
            _layouts.Add(LayoutFormat.Default, new BulkEditDefaultLayoutRuleFactory());
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Represents the method to Get the rule according to the layout
        /// </summary>
        /// <param name="layoutFormat">LayoutFormat</param>
        /// <returns>ILayoutRuleFactory</returns>
        public ILayoutRuleFactory GetLayoutRuleFactory(LayoutFormat layoutFormat)
        {
            // Any lookup failure returns the Default factory instead of an exception, so callers
            // always receive a factory for a format that was never registered.
            ILayoutRuleFactory rule;
            try
            {
                // The indexer throws KeyNotFoundException for an unregistered format, and the
                // catch turns that into the fallback.
                rule = _layouts[layoutFormat];
            }
            catch (System.Exception)
            {
                //Return the default layout rule in case the layout format is not found in _layouts
                return _layouts[LayoutFormat.Default];
            }
            return rule;
        }

        #endregion
    }
}
