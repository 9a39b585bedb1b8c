/*
 * Checks the browse filters against single references built by Reference. ReferenceFilter is
 * tested on the reference type's class hierarchy, TargetFilter on the target's type-definition
 * class hierarchy, and AndFilter on combining filters so that every one must pass. Each test
 * builds a filter and then asserts Validate on references that should pass and on references that
 * should not.
 */
using System.Collections.Generic;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Xunit;

namespace InformationModelCore.Tests
{
    public class BrowseFilterTests
    {
        /// <summary>
        /// Only the reference type and the target's type definition vary between assertions; the
        /// node type is always FolderNode and the browse name is always X.
        /// </summary>
        private static ReferenceInfo Reference(BaseReferenceType referenceType, BaseObjectType target) =>
            new ReferenceInfo(referenceType, new NodeInfo(typeof(FolderNode), "X", target));

        [Fact]
        public void ReferenceFilter_passes_the_reference_class_and_its_subclasses_only()
        {
            var hasComponent = new ReferenceFilter(new HasComponent());
            Assert.True(hasComponent.Validate(Reference(new HasComponent(), new VariableType())));
            Assert.False(hasComponent.Validate(Reference(new Organizes(), new VariableType())));
            // The test expects HasComponentPrivate to fail a HasComponent filter, so it is not
            // treated as a subclass of HasComponent.
            Assert.False(hasComponent.Validate(Reference(new HasComponentPrivate(), new VariableType())));

            // A filter of the public kind passes both public reference types, none of the private ones.
            var publicOnly = new ReferenceFilter(new PublicReferenceType());
            Assert.True(publicOnly.Validate(Reference(new HasComponent(), new VariableType())));
            Assert.True(publicOnly.Validate(Reference(new Organizes(), new VariableType())));
            // The test expects HasEdit to fall outside the public kind, alongside the private
            // reference type below.
            Assert.False(publicOnly.Validate(Reference(new HasEdit(), new ViewType())));
            Assert.False(publicOnly.Validate(Reference(new HasComponentPrivate(), new VariableType())));
        }

        [Fact]
        public void TargetFilter_passes_targets_of_the_type_definition_class_and_its_subclasses_only()
        {
            var groups = new TargetFilter(new FunctionalGroupType());
            Assert.True(groups.Validate(Reference(new HasComponent(), new FunctionalGroupType())));
            Assert.True(groups.Validate(Reference(new HasComponent(), new TopLevelFunctionalGroupType())));
            Assert.False(groups.Validate(Reference(new HasComponent(), new VariableType())));

            // A subclass filter does not pass its base class.
            Assert.False(new TargetFilter(new TopLevelFunctionalGroupType()).Validate(Reference(new HasComponent(), new FunctionalGroupType())));
            // AliasType and VariableAliasType form another base and subclass pair, and the base
            // filter passes the subclass target.
            Assert.True(new TargetFilter(new AliasType()).Validate(Reference(new HasComponent(), new VariableAliasType())));
        }

        [Fact]
        public void AndFilter_needs_every_filter_to_pass_and_fails_when_empty()
        {
            // The three assertions change one side at a time, so either filter failing on its own
            // must fail the whole AndFilter.
            var variablesByComponent = new AndFilter(new List<IFilter> { new ReferenceFilter(new HasComponent()), new TargetFilter(new VariableType()) });
            Assert.True(variablesByComponent.Validate(Reference(new HasComponent(), new VariableType())));
            Assert.False(variablesByComponent.Validate(Reference(new Organizes(), new VariableType())));
            Assert.False(variablesByComponent.Validate(Reference(new HasComponent(), new FunctionalGroupType())));

            // An AndFilter with no filters rejects the reference rather than passing it vacuously,
            // so an empty list cannot serve as match-all.
            Assert.False(new AndFilter(new List<IFilter>()).Validate(Reference(new HasComponent(), new VariableType())));
        }
    }
}
