/*
 * Turns a collection item into a UI element whose name comes from a menu style, so one collection
 * can be written as a Dialog, Group, Menu, Page, Table or Window element. GetMenuStyle picks the
 * style, and the lookup tables then give the element name and the UID type passed to the sub-UID
 * rules. WriteElement and UpdateUiElement both build the element, add validity, then either a
 * review node id or the member children, and finish with a bookmark from IUidAttributeWriter.
 * UpdateElementReference writes a shorter reference form: it maps a generator type to an element
 * name, adds Review false and a NodeId, and writes no children.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Fdi.Uid
{
    public class CollectionUidGenerator : ReferenceWriterBase, IElementWriter, IUiElementUpdater, IElementRefUpdater
    {
        private readonly ISubUidRules _subUidRules;

        private readonly IXmlReferenceWriter _referenceWriter;

        private readonly IMenuStyleResolverFactory _menuStyleResolverFactory;

        private readonly IMenuStyleWriterFactory _menuStyleWriterFactory;

        private readonly IUidAttributeWriter _uidAttributeWriter;

        /// <summary>
        /// Filled once in the constructor with Label, Help and Visibility, then passed to every
        /// base call on this instance.
        /// </summary>
        private readonly IDictionary<AttributeNameEnum, string> _collectionItemAttributeCollection = new Dictionary<AttributeNameEnum, string>();

        /// <summary>
        /// Keys must cover every style GetMenuStyle can return, or the indexer throws
        /// KeyNotFoundException; NotDefined has no entry, so a resolver returning it fails at
        /// the lookup.
        /// </summary>
        private readonly IDictionary<ImsMenuStyle, string> _menuStyleToElementName = new Dictionary<ImsMenuStyle, string>
        {
            {
                ImsMenuStyle.Dialog,
                "Dialog"
            },
            {
                ImsMenuStyle.Group,
                "Group"
            },
            {
                ImsMenuStyle.Menu,
                "Menu"
            },
            {
                ImsMenuStyle.Page,
                "Page"
            },
            {
                ImsMenuStyle.Table,
                "Table"
            },
            {
                ImsMenuStyle.Window,
                "Window"
            }
        };

        /// <summary>
        /// Same keys as the element-name table; it is read only after the validity check passes, so
        /// a style with no entry fails there instead.
        /// </summary>
        private readonly IDictionary<ImsMenuStyle, UidType> _menuStyleToUidType = new Dictionary<ImsMenuStyle, UidType>
        {
            {
                ImsMenuStyle.Dialog,
                UidType.Dialog
            },
            {
                ImsMenuStyle.Group,
                UidType.Group
            },
            {
                ImsMenuStyle.Menu,
                UidType.Menu
            },
            {
                ImsMenuStyle.Page,
                UidType.Page
            },
            {
                ImsMenuStyle.Table,
                UidType.Table
            },
            {
                ImsMenuStyle.Window,
                UidType.Window
            }
        };

        /// <summary>
        /// Keyed by exact runtime type, so a subclass of one of these generators is not found and
        /// the indexer throws KeyNotFoundException.
        /// </summary>
        private readonly IDictionary<System.Type, string> _uidGenerators2Element = new Dictionary<System.Type, string>
        {
            {
                typeof(DialogUidGenerator),
                "Dialog"
            },
            {
                typeof(GroupUidGenerator),
                "Group"
            },
            {
                typeof(MenuUidGenerator),
                "Menu"
            },
            {
                typeof(PageUidGenerator),
                "Page"
            },
            {
                typeof(TableUidGenerator),
                "Table"
            },
            {
                typeof(WindowUidGenerator),
                "Window"
            }
        };

        public CollectionUidGenerator(IDdElementWriterFactory elementWriterFactory, ISubUidRules subUidRules, IReferenceStore uidContext, IXmlReferenceWriter referenceWriter, IProviderLookup providerLookup, IStatusXmlFactory statusXmlFactory, IValidityRule validityRule, ILogger logger, IMenuStyleResolverFactory menuStyleResolverFactory, IDdItemTypeFilter itemTypeFilter, IMenuStyleWriterFactory menuStyleWriterFactory, IReferenceValidator referenceValidator, IUidAttributeWriter uidAttributeWriter)
            : base(elementWriterFactory, statusXmlFactory, uidContext, providerLookup, validityRule, itemTypeFilter, referenceValidator, logger)
        {
            _subUidRules = subUidRules;
            _referenceWriter = referenceWriter;
            _menuStyleResolverFactory = menuStyleResolverFactory;
            _menuStyleWriterFactory = menuStyleWriterFactory;
            _uidAttributeWriter = uidAttributeWriter;
            // Dictionary.Add throws on a duplicate key, so each of the three attribute names may
            // appear only once.
            _collectionItemAttributeCollection.Add(AttributeNameEnum.Label, "Label");
            _collectionItemAttributeCollection.Add(AttributeNameEnum.Help, "Help");
            _collectionItemAttributeCollection.Add(AttributeNameEnum.Visibility, "Visibility");
        }

        /// <summary>
        /// When GetMenuStyle throws a StatusException, the status is recorded on the parent and
        /// nothing else is written for this item.
        /// </summary>
        public void WriteElement(XElement uidElement, XElement parentElement, Reference itemReference, NodeContext nodeContext, ref AttributeReadInfo readInfo)
        {
            XElement newElement = null;
            bool newElementCreated = false;
            ImsMenuStyle menuStyle = ImsMenuStyle.NotDefined;
            bool menuStyleExists = false;
            try
            {
                // menuStyleExists becomes true only if this call returns without throwing; it is
                // what the check below relies on.
                menuStyle = GetMenuStyle(uidElement, itemReference, nodeContext);
                menuStyleExists = true;
            }
            catch (StatusException ex)
            {
                statusReporter.AddStatus(parentElement, "ElementStatus", ex.Status);
            }
            if (!menuStyleExists)
            {
                return;
            }
            // The element takes its name from the style, for example Table gives a "Table"
            // element.
            newElement = new XElement(_menuStyleToElementName[menuStyle]);
            // newElement is passed by ref, so TryGetReference may replace it; the returned flag is
            // kept and later passed to the child and review steps.
            newElementCreated = _referenceWriter.TryGetReference(uidElement, itemReference, ref newElement);
            AddAttributeElements(new Dictionary<AttributeNameEnum, string>
            {
                {
                    AttributeNameEnum.Validity,
                    "Validity"
                }
            }, nodeContext, itemReference, ref newElement, ref readInfo);
            // Label, Help and Visibility are handled here before the validity check, after
            // Validity has already been added above.
            ProcessElement(uidElement, _collectionItemAttributeCollection, itemReference, nodeContext, readInfo, newElement);
            // If validity is not enabled, the element is never attached to the parent and no
            // bookmark is written.
            if (!IsValidityEnabled(newElement, itemReference.DdItem))
            {
                return;
            }
            // The UID type comes from the style, so a source element named "Window" resolves to
            // Group and checks UidType.Group.
            if (_subUidRules.IsSubUid(_menuStyleToUidType[menuStyle]))
            {
                // In the sub-UID case the element gets a review node id instead of children, and
                // it is attached only after that.
                AddReviewNodeId(itemReference, nodeContext, _collectionItemAttributeCollection, newElementCreated, ref newElement, ref readInfo);
                parentElement.Add(newElement);
            }
            else
            {
                // isRoot is true only when the context's UID node is a UidRequestNode.
                bool isRoot = nodeContext.UidNode is UidRequestNode;
                parentElement.Add(newElement);
                WriteChildItems(itemReference, nodeContext, _collectionItemAttributeCollection, AttributeKeyword.Members, newElementCreated, isRoot, ref newElement, ref readInfo);
            }
            // The bookmark is keyed to the runtime type of the writer for this style, not to this
            // class.
            ProcessItemAttribute(GetMenuStyleWriter(menuStyle).GetType(), itemReference, ref newElement);
        }

        /// <summary>
        /// Unlike WriteElement, a StatusException from GetMenuStyle is not caught, and the result
        /// does not depend on validity or the sub-UID rules: member children are always written.
        /// </summary>
        public XElement UpdateUiElement(XElement uidElement, XElement parentElement, Reference itemReference, NodeContext nodeContext, ref AttributeReadInfo readInfo)
        {
            ImsMenuStyle menuStyle = GetMenuStyle(uidElement, itemReference, nodeContext);
            XElement xElement = new XElement(_menuStyleToElementName[menuStyle]);
            parentElement.Add(xElement);
            // The element is attached to the parent before TryGetReference runs on it by ref.
            bool newElementCreated = _referenceWriter.TryGetReference(uidElement, itemReference, ref xElement);
            bool isRoot = nodeContext.UidNode is UidRequestNode;
            AddAttributeElements(new Dictionary<AttributeNameEnum, string>
            {
                {
                    AttributeNameEnum.Validity,
                    "Validity"
                }
            }, nodeContext, itemReference, ref xElement, ref readInfo);
            WriteChildItems(itemReference, nodeContext, _collectionItemAttributeCollection, AttributeKeyword.Members, newElementCreated, isRoot, ref xElement, ref readInfo);
            ProcessItemAttribute(GetMenuStyleWriter(menuStyle).GetType(), itemReference, ref xElement);
            return xElement;
        }

        /// <summary>
        /// Writes the reference form of a collection: Review false, then validity; it stops early
        /// if validity is not enabled, otherwise it adds the other attributes, a NodeId and a
        /// bookmark.
        /// </summary>
        public void UpdateElementReference(IUidSourceNode node, XElement uidElement, Reference itemReference, NodeContext nodeContext, ref AttributeReadInfo readInfo)
        {
            // node.GeneratorType selects the element name, for example DialogUidGenerator gives
            // "Dialog".
            XElement newElement = new XElement(_uidGenerators2Element[node.GeneratorType]);
            newElement.Add(new XElement("Review", false));
            AddAttributeElements(new Dictionary<AttributeNameEnum, string>
            {
                {
                    AttributeNameEnum.Validity,
                    "Validity"
                }
            }, nodeContext, itemReference, ref newElement, ref readInfo);
            if (!IsValidityEnabled(newElement, itemReference.DdItem))
            {
                return;
            }
            AddAttributeElements(_collectionItemAttributeCollection, nodeContext, itemReference, ref newElement, ref readInfo);
            // The direct cast throws InvalidCastException if node does not implement INode.
            newElement.SetAttributeValue("NodeId", ((INode)node).NodeId.ToString());
            // The bookmark is keyed to the node's generator type, which can differ from the
            // menu-style writer type used by WriteElement.
            ProcessItemAttribute(node.GeneratorType, itemReference, ref newElement);
            // Attaching comes last, so an early return leaves uidElement unchanged.
            uidElement.Add(newElement);
        }

        /// <summary>
        /// Adds an IsCollection marker before the base children, and the six action elements after
        /// them.
        /// </summary>
        protected override void WriteChildItems(Reference itemReference, NodeContext nodeContext, IDictionary<AttributeNameEnum, string> attributeCollection, AttributeKeyword expressionHandlingKeyword, bool newElementCreated, bool isRoot, ref XElement newElement, ref AttributeReadInfo readInfo)
        {
            newElement.Add(new XElement("IsCollection"));
            base.WriteChildItems(itemReference, nodeContext, attributeCollection, expressionHandlingKeyword, newElementCreated, isRoot, ref newElement, ref readInfo);
            // These elements are added empty; nothing is applied to them here.
            XElement preEditActions = new XElement("PreEditActions");
            XElement postEditActions = new XElement("PostEditActions");
            XElement preReadActions = new XElement("PreReadActions");
            XElement postReadActions = new XElement("PostReadActions");
            XElement preWriteActions = new XElement("PreWriteActions");
            XElement postWriteActions = new XElement("PostWriteActions");
            newElement.Add(preEditActions);
            newElement.Add(postEditActions);
            newElement.Add(preReadActions);
            newElement.Add(postReadActions);
            newElement.Add(preWriteActions);
            newElement.Add(postWriteActions);
        }

        /// <summary>
        /// Page, Window, Dialog and Group source elements all map to Group and Table maps to Table;
        /// any other name is resolved by the resolver chosen from the element's local name.
        /// </summary>
        private ImsMenuStyle GetMenuStyle(XElement uidElement, Reference itemReference, NodeContext nodeContext)
        {
            // The resolver is fetched for every element, including those the fixed name checks
            // below handle without it.
            IMenuStyleResolver menuStyleResolver = _menuStyleResolverFactory.GetResolver(uidElement.Name.LocalName);
            // The string converts to an XName with no namespace, so an element named Page inside a
            // namespace does not match here.
            if (uidElement.Name == "Page" || uidElement.Name == "Window" || uidElement.Name == "Dialog" || uidElement.Name == "Group")
            {
                return ImsMenuStyle.Group;
            }
            if (uidElement.Name == "Table")
            {
                return ImsMenuStyle.Table;
            }
            // NotDefined is passed as the default style; if it comes back, the element-name lookup
            // in the callers throws.
            return menuStyleResolver.ResolveMenuStyle(uidElement, ImsMenuStyle.NotDefined, itemReference, nodeContext);
        }

        private void ProcessItemAttribute(System.Type type, Reference itemReference, ref XElement newElement)
        {
            _uidAttributeWriter.AddBookmarkElement(newElement, type, itemReference.DdItem.GetType(), itemReference.Identifier);
        }

        private IElementWriter GetMenuStyleWriter(ImsMenuStyle menuStyle)
        {
            return _menuStyleWriterFactory.GetMenuStyleWriter(menuStyle);
        }
    }
}
