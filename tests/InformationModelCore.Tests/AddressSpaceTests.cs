/*
 * Builds a small address space with TestModel and checks path walking, browse filtering, the order
 * of reference providers, and the deletion and release of nodes. The constructor describes the
 * tree as a dictionary from browse path to child references; ChildListProvider serves it and is
 * mapped onto RootNode and FolderNode. ExtraChildProvider, constructed with the name "PV", is
 * registered but mapped to no node type until a test maps it. Start is called after these
 * registrations. Walk resolves a path from the root node, and Names sorts browse names so checks
 * do not depend on browse order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Xunit;

namespace InformationModelCore.Tests
{
    public class AddressSpaceTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own model and tree.
        /// </summary>
        private readonly TestModel model = new TestModel();

        public AddressSpaceTests()
        {
            // Root -> Objects -> DeviceSet -> two devices; PT-301 has a functional group, a view
            // (by HasEdit) and two variables, one of them private.
            var tree = new Dictionary<string, List<ReferenceInfo>>
            {
                ["/Root"] = new List<ReferenceInfo> { TestModel.Child<FolderNode>("Objects", new BaseObjectType(), new HasComponent()) },
                ["/Root/Objects"] = new List<ReferenceInfo> { TestModel.Child<FolderNode>("DeviceSet", new BaseObjectType(), new Organizes()) },
                ["/Root/Objects/DeviceSet"] = new List<ReferenceInfo>
                {
                    TestModel.Child<DeviceTestNode>("PT-301", new DeviceType(), new HasComponent()),
                    TestModel.Child<DeviceTestNode>("TT-302", new DeviceType(), new HasComponent())
                },
                ["/Root/Objects/DeviceSet/PT-301"] = new List<ReferenceInfo>
                {
                    TestModel.Child<FolderNode>("Configure", new TopLevelFunctionalGroupType(), new HasComponent()),
                    TestModel.Child<ParameterTestNode>("PV", new VariableType(), new HasComponent()),
                    TestModel.Child<FolderNode>("Edit", new ViewType(), new HasEdit()),
                    TestModel.Child<ParameterTestNode>("Status", new VariableType(), new HasComponentPrivate()),
                    TestModel.Child<ParameterTestNode>("Method", new ActionType(), new HasComponent())
                }
            };
            model.ReferenceProviders.RegisterProvider(typeof(ChildListProvider), () => new ChildListProvider(tree));
            model.ReferenceProviders.RegisterProvider(typeof(ExtraChildProvider), () => new ExtraChildProvider("PV"));
            model.ReferenceTypes.RegisterMapping(typeof(RootNode), typeof(ChildListProvider));
            model.ReferenceTypes.RegisterMapping(typeof(FolderNode), typeof(ChildListProvider));
            model.Start();
        }

        /// <summary>
        /// TestModel.Path anchors the path at the given node. A leading slash, a missing one and a
        /// trailing slash all reach the same node, as the first test shows.
        /// </summary>
        private INode Walk(string path) => model.Space.GetNode(TestModel.Path(model.Space.RootNode, path), TestModel.Context);

        private static string[] Names(IEnumerable<Reference> references) => references.Select(r => r.Target.BrowseName).OrderBy(n => n).ToArray();

        [Fact]
        public void Browse_from_the_root_lists_the_devices_and_walks_to_one_by_its_path()
        {
            INode deviceSet = Walk("/Objects/DeviceSet");
            // The node's BrowsePath starts at /Root, although the walked path leaves it out,
            // because the walk is anchored at the root node.
            Assert.Equal("/Root/Objects/DeviceSet", deviceSet.BrowsePath);

            var devices = deviceSet.GetAllReferences(TestModel.Context, new NullFilter()).ToList();
            Assert.Equal(new[] { "PT-301", "TT-302" }, Names(devices));

            // Each reference leads to a registered node, the same one a path walk reaches.
            Reference pt301 = devices.Single(r => r.Target.BrowseName == "PT-301");
            INode byId = model.Space.GetNode(pt301.Target.NodeId);
            // Assert.Same shows that looking a node up by id and walking to it return one shared
            // instance.
            Assert.Same(byId, Walk("/Objects/DeviceSet/PT-301/"));
            Assert.IsType<DeviceTestNode>(byId);
            Assert.IsType<DeviceType>(byId.TypeDefinition);
            // A reference's Source is the NodeId of the node that was browsed.
            Assert.Equal(deviceSet.NodeId, pt301.Source);
            Assert.Same(deviceSet, Walk("Objects/DeviceSet"));
        }

        [Fact]
        public void Browsing_a_device_by_reference_type_and_target_type_keeps_only_matching_children()
        {
            INode device = Walk("/Objects/DeviceSet/PT-301");

            // HasComponent matches Configure, Method and PV, but not Edit (HasEdit) or Status
            // (HasComponentPrivate). PrivateReferenceType matches those two. VariableType keeps PV
            // and Status but not Method, whose type is ActionType. Only Configure passes both a
            // public reference and a FunctionalGroupType target, so TopLevelFunctionalGroupType
            // counts as a FunctionalGroupType.
            Assert.Equal(new[] { "Configure", "Method", "PV" }, Names(device.GetAllReferences(TestModel.Context, new ReferenceFilter(new HasComponent()))));
            Assert.Equal(new[] { "Edit", "Status" }, Names(device.GetAllReferences(TestModel.Context, new ReferenceFilter(new PrivateReferenceType()))));
            Assert.Equal(new[] { "PV", "Status" }, Names(device.GetAllReferences(TestModel.Context, new TargetFilter(new VariableType()))));
            Assert.Equal(new[] { "Configure" }, Names(device.GetAllReferences(TestModel.Context,
                new AndFilter(new List<IFilter> { new ReferenceFilter(new PublicReferenceType()), new TargetFilter(new FunctionalGroupType()) }))));

            // A filtered browse builds only the nodes it lists; the others still resolve later.
            Assert.Equal("/Root/Objects/DeviceSet/PT-301/Edit", Walk("/Objects/DeviceSet/PT-301/Edit").BrowsePath);
        }

        [Fact]
        public void A_path_with_an_unknown_name_fails_as_node_not_found()
        {
            // A path miss gives NodeNotFound with exactly one inner status, ReferenceNotFound, for
            // the unknown name.
            var error = Assert.Throws<StatusException>(() => Walk("/Objects/DeviceSet/XX-999/PV"));
            Assert.Equal(StatusCodes.InformationModelStatus.NodeNotFound, error.Status.StatusData);
            Assert.Equal(StatusCodes.InformationModelStatus.ReferenceNotFound, error.Status.InnerStatuses.Single().StatusData);

            // "/" is the anchor node itself.
            Assert.Same(model.Space.RootNode, Walk("/"));

            // An unknown id gives InformationModelNotFound, a different code from a path miss.
            var unknownId = Assert.Throws<StatusException>(() => model.Space.GetNode(new NodeId("no such node")));
            Assert.Equal(StatusCodes.InformationModelStatus.InformationModelNotFound, unknownId.Status.StatusData);
        }

        [Fact]
        public void Reference_providers_follow_the_node_type_hierarchy_most_derived_first()
        {
            // Registered for the device type only, and twice: devices get it once, before the
            // provider they inherit from FolderNode; plain folders don't get it.
            model.ReferenceTypes.RegisterMapping(typeof(DeviceTestNode), typeof(ExtraChildProvider));
            // Registered a second time on purpose: the provider list below contains
            // ExtraChildProvider only once.
            model.ReferenceTypes.RegisterMapping(typeof(DeviceTestNode), typeof(ExtraChildProvider));

            var device = (BaseNode)Walk("/Objects/DeviceSet/TT-302");
            Assert.Equal(new[] { typeof(ExtraChildProvider), typeof(ChildListProvider) }, device.ReferenceService().ReferenceProviders.Select(p => p.GetType()).ToArray());
            // TT-302 has no entry in the tree, so its PV can only come from ExtraChildProvider,
            // and that reference's type is Organizes.
            Assert.IsType<Organizes>(device.GetReference("PV", TestModel.Context).Type);

            var folder = (BaseNode)Walk("/Objects/DeviceSet");
            Assert.Equal(new[] { typeof(ChildListProvider) }, folder.ReferenceService().ReferenceProviders.Select(p => p.GetType()).ToArray());
            // Plain folders do not get ExtraChildProvider, so looking up PV on the device set
            // throws.
            Assert.Throws<StatusException>(() => folder.GetReference("PV", TestModel.Context));
        }

        [Fact]
        public void Deleting_a_device_deletes_its_children_first_and_a_deleted_parent_takes_no_new_nodes()
        {
            INode device = Walk("/Objects/DeviceSet/PT-301");
            INode pv = Walk("/Objects/DeviceSet/PT-301/PV");
            var deleted = new List<string>();
            // Both handlers record the deleted node's BrowseName in the order the events arrive.
            device.NodeDeleted += (s, e) => deleted.Add(e.GetValue().BrowseName);
            pv.NodeDeleted += (s, e) => deleted.Add(e.GetValue().BrowseName);

            model.Builder.DeleteNode(device.NodeId);

            // The child's event comes before the parent's.
            Assert.Equal(new[] { "PV", "PT-301" }, deleted);
            Assert.True(device.IsDeleted() && pv.IsDeleted());
            var gone = Assert.Throws<StatusException>(() => model.Registry.GetNode(pv.NodeId));
            Assert.Equal(StatusCodes.InformationModelStatus.InformationModelNotFound, gone.Status.StatusData);

            // A deleted node refuses new children with InformationModelObsolete.
            var refused = Assert.Throws<StatusException>(() => model.Builder.CreateNode(new NodeInfo(typeof(FolderNode), "Late", new BaseObjectType()), device));
            Assert.Equal(StatusCodes.InformationModelStatus.InformationModelObsolete, refused.Status.StatusData);
        }

        [Fact]
        public void Releasing_a_running_action_node_parks_it_until_it_stops()
        {
            INode device = Walk("/Objects/DeviceSet/PT-301");
            INode method = Walk("/Objects/DeviceSet/PT-301/Method");
            INode pv = Walk("/Objects/DeviceSet/PT-301/PV");

            // The running state is set before the release, so the release keeps the node
            // registered instead of deleting it.
            model.Registry.SetRunningState(method.NodeId, true);
            model.Builder.ReleaseNode(method.NodeId);
            model.Builder.ReleaseNode(pv.NodeId);

            // The running action stays registered; a plain variable goes at once.
            Assert.Same(method, model.Registry.GetNode(method.NodeId));
            Assert.False(method.IsDeleted());
            Assert.True(pv.IsDeleted());
            Assert.Throws<StatusException>(() => model.Registry.GetNode(pv.NodeId));

            // Here the running state is cleared and then RemoveObsoleteNode is called; only after
            // both steps is the node deleted and unregistered.
            model.Registry.SetRunningState(method.NodeId, false);
            model.Registry.RemoveObsoleteNode(method.NodeId);
            Assert.True(method.IsDeleted());
            Assert.Throws<StatusException>(() => model.Registry.GetNode(method.NodeId));
            // Releasing and removing children leaves their parent device untouched.
            Assert.False(device.IsDeleted());
        }
    }
}
