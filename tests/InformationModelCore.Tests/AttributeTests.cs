/*
 * Checks how attribute providers mapped onto node types serve reads and writes for a node.
 * BuildParameter gives the root a single child, PV of type ParameterTestNode, through
 * ChildListProvider, then starts the model and resolves PV; each test adds its AttributeTypes
 * mappings before calling it. Read and the write calls run their Begin/End pairs inline with a
 * null callback and null state, using the system id PT-301.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Xunit;

namespace InformationModelCore.Tests
{
    public class AttributeTests
    {
        private static readonly SystemId Device = new SystemId("PT-301");
        private readonly TestModel model = new TestModel();

        private INode BuildParameter()
        {
            var tree = new Dictionary<string, List<ReferenceInfo>>
            {
                ["/Root"] = new List<ReferenceInfo> { TestModel.Child<ParameterTestNode>("PV", new VariableType(), new HasComponent()) }
            };
            model.ReferenceProviders.RegisterProvider(typeof(ChildListProvider), () => new ChildListProvider(tree));
            model.ReferenceTypes.RegisterMapping(typeof(RootNode), typeof(ChildListProvider));
            model.Start();
            return model.Space.GetNode(TestModel.Path(model.Space.RootNode, "/PV"), TestModel.Context);
        }

        private static List<AttributeReadResult> Read(INode node, params string[] names) =>
            node.EndRead(node.BeginRead(names, Device, TestModel.Context, null, null)).ToList();

        [Fact]
        public void Reading_a_parameter_gathers_its_attributes_from_the_providers_of_its_type_and_base_types()
        {
            model.AttributeTypes.AddMapping(typeof(ParameterTestNode), typeof(LabelProvider));
            model.AttributeTypes.AddMapping(typeof(ParameterTestNode), typeof(ValueProvider));
            // Mapped onto BaseNode, so every node, including the root, gets the Unit attribute.
            model.AttributeTypes.AddMapping(typeof(BaseNode), typeof(UnitProvider));
            INode pv = BuildParameter();

            var results = Read(pv, "Unit", "Label", "Range", "Value");

            // The caller's order is kept; a name no provider reads comes back as not found.
            Assert.Equal(new[] { "Unit", "Label", "Range", "Value" }, results.Select(r => r.AttributeName).ToArray());
            // Unit "kPa" comes through the BaseNode mapping, Label "Pressure" from LabelProvider,
            // and Value 47.5f from ValueProvider. Range has no provider, so its value is null and
            // it sits at index 2 with a failed status.
            Assert.Equal(new object[] { "kPa", "Pressure", null, 47.5f }, results.Select(r => r.AttributeValue).ToArray());
            Assert.Equal(StatusCodes.InformationModelStatus.AttributeNotFound, results[2].Status.StatusData);
            Assert.True(results[0].Status.IsSuccessful && results[1].Status.IsSuccessful && results[3].Status.IsSuccessful);

            var all = pv.EndReadAll(pv.BeginReadAll(Device, TestModel.Context, null, null)).Select(r => r.AttributeName).OrderBy(n => n);
            // ReadAll returns every attribute the mapped providers offer, including Help, which no
            // read asked for; the names are sorted.
            Assert.Equal(new[] { "Help", "Label", "Unit", "Value" }, all.ToArray());

            // The root node is a BaseNode too, but not a parameter.
            Assert.Equal("kPa", Read(model.Space.RootNode, "Unit").Single().AttributeValue);
            // The root gets Unit through BaseNode but not Label, which is mapped to
            // ParameterTestNode only.
            Assert.False(Read(model.Space.RootNode, "Label").Single().Status.IsSuccessful);
        }

        [Fact]
        public void Writing_goes_to_the_provider_that_lists_the_attribute_as_writable()
        {
            model.AttributeTypes.AddMapping(typeof(ParameterTestNode), typeof(LabelProvider));
            model.AttributeTypes.AddMapping(typeof(ParameterTestNode), typeof(ValueProvider));
            INode pv = BuildParameter();

            // The write goes to ValueProvider, and the value read back is 50.
            AttributeWriteResult written = pv.EndWrite(pv.BeginWrite("Value", 50f, TestModel.Context, null, null));
            Assert.True(written.Status.IsSuccessful);
            Assert.Equal(50f, Read(pv, "Value").Single().AttributeValue);

            AttributeWriteResult refused = pv.EndWrite(pv.BeginWrite("Label", "Level", TestModel.Context, null, null));
            Assert.Equal("Label", refused.AttributeName);
            // Label can be read but no provider lists it as writable, so the write gets
            // NoAttributeProvider and the label keeps its value.
            Assert.Equal(StatusCodes.InformationModelStatus.NoAttributeProvider, refused.Status.StatusData);
            Assert.Equal("Pressure", Read(pv, "Label").Single().AttributeValue);
        }

        [Fact]
        public void A_provider_whose_attribute_names_clash_with_those_of_the_node_type_is_refused()
        {
            model.AttributeTypes.AddMapping(typeof(ParameterTestNode), typeof(LabelProvider));
            model.AttributeTypes.AddMapping(typeof(ParameterTestNode), typeof(UnitProvider));

            // SecondLabelProvider also offers Label, so the mapping throws ArgumentException
            // naming the clashing names as "[ Label ]". The existing mappings stay as they were
            // and in their order.
            var clash = Assert.Throws<ArgumentException>(() => model.AttributeTypes.AddMapping(typeof(ParameterTestNode), typeof(SecondLabelProvider)));
            Assert.Contains("[ Label ]", clash.Message);
            Assert.Equal(new[] { typeof(LabelProvider), typeof(UnitProvider) }, model.AttributeTypes.GetMappedTypes(typeof(ParameterTestNode)).ToArray());

            // Another node type may take the clashing provider.
            model.AttributeTypes.AddMapping(typeof(FolderNode), typeof(SecondLabelProvider));
            Assert.Equal(new[] { typeof(SecondLabelProvider) }, model.AttributeTypes.GetMappedTypes(typeof(FolderNode)).ToArray());
        }
    }
}
