/*
 * Checks that LayoutRuleFactoryProvider maps every LayoutFormat value to a factory whose rule has
 * the expected type. It also checks that LayoutManagerFactory can build a manager for each of
 * those rules. The expected table lists each format once, and the count check against
 * Enum.GetValues makes the test fail when a format is added without an entry here. Each manager is
 * disposed right after its null check.
 */
using System;
using System.Collections.Generic;
using Velledex.DeviceUI.UidRenderer.Common.LayoutRules;
using Velledex.DeviceUI.UidRenderer.Implementations.LayoutRuleProviders;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.LayoutManager.Factory;
using Xunit;

namespace UidLayout.Tests
{
    public class LayoutRuleFactoryProviderTests
    {
        [Fact]
        public void EachLayoutFormatGivesItsRuleAndTheRuleALayoutManager()
        {
            // The collection initializer calls Add, which throws on a duplicate key, so a format
            // listed twice fails before any assertion.
            var expected = new Dictionary<LayoutFormat, Type>
            {
                { LayoutFormat.Default, typeof(LayoutRule) },
                { LayoutFormat.Cyvovan, typeof(CyvovanLayoutRule) },
                { LayoutFormat.CyvovanWithNoRowbreaksAfterNonInlineImage, typeof(CyvovanWithNoRowbreakAfterNonInlineImageLayoutRule) },
                { LayoutFormat.NonEddl, typeof(NonEddlLayoutRule) },
                { LayoutFormat.Table, typeof(TableLayoutRule) },
                { LayoutFormat.WriteAsOne, typeof(WriteAsOneLayoutRule) },
                { LayoutFormat.CriticalParameters, typeof(CriticalParametersLayoutRule) },
                // Formats without a factory of their own fall back to the default rule.
                { LayoutFormat.NotDefined, typeof(LayoutRule) },
                { LayoutFormat.Compare, typeof(LayoutRule) },
                { LayoutFormat.BulkEdit, typeof(LayoutRule) },
                { LayoutFormat.Classic, typeof(LayoutRule) },
                { LayoutFormat.Ribbon, typeof(LayoutRule) },
                { LayoutFormat.OverPress, typeof(LayoutRule) },
                { LayoutFormat.Scroll, typeof(LayoutRule) },
                { LayoutFormat.Tabs, typeof(LayoutRule) },
                { LayoutFormat.Menu, typeof(LayoutRule) },
                { LayoutFormat.Wizard, typeof(LayoutRule) },
                { LayoutFormat.Classic_Stretch, typeof(LayoutRule) },
                { LayoutFormat.Flat, typeof(LayoutRule) },
                { LayoutFormat.TouchUid, typeof(LayoutRule) },
                { LayoutFormat.TextUid, typeof(LayoutRule) },
            };
            // Because duplicates are already rejected, equal counts mean every value is listed;
            // the table has 21 entries, so a twenty-second format without an entry gives 22
            // against 21.
            Assert.Equal(Enum.GetValues(typeof(LayoutFormat)).Length, expected.Count);

            var provider = new LayoutRuleFactoryProvider();
            // The ListLogger only collects what the factory logs; this test does not inspect it.
            var layoutManagerFactory = new LayoutManagerFactory(new ListLogger());
            foreach (var entry in expected)
            {
                // Each format gets its own factory from the provider, and that factory creates a
                // new rule.
                var rule = provider.GetLayoutRuleFactory(entry.Key).CreateLayoutRule();
                // Assert.IsType requires the exact type, so a derived rule returned where
                // LayoutRule is expected fails too.
                Assert.IsType(entry.Value, rule);
                // Every rule the provider gives has a layout manager.
                using (var manager = layoutManagerFactory.CreateLayoutManager(rule))
                {
                    Assert.NotNull(manager);
                }
            }
        }
    }
}
