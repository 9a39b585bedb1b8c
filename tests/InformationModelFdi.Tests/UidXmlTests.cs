/*
 * ItemElementBuilder writes a menu item's UID element from its item qualifier, filling the
 * DisplayLabel, DisplayValue and DisplayUnits children. A child the qualifier does not decide
 * holds an AttributeStatus element written by StatusXmlWriter instead of a value. NewWriter builds
 * the writer over a status bootstrapper's serializer. Item makes a reference to the variable
 * pressure in which only the qualifier varies. The parent element counts as well: a collection
 * group or a Review element under a page changes the result, and TryGetReference and
 * ReplaceReference report the review and inline flags.
 */
using System.Linq;
using System.Xml.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status.Bootstrapping;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Xunit;

namespace InformationModelFdi.Tests
{
    /// <summary>
    /// The UID XML a menu's items get from their item qualifiers (ItemElementBuilder, the UID generators' reference
    /// writer), with the status XML of the status bootstrapper.
    /// </summary>
    public class UidXmlTests
    {
        private static ItemElementBuilder NewWriter()
        {
            var status = new StatusBootstrapper();
            // The bootstrapper is created before its StatusSerializer is read, so the XML writer
            // gets the serializer that creation set up.
            status.CreateWithoutContainer();
            return new ItemElementBuilder(new StatusXmlWriter(status.StatusSerializer));
        }

        /// <summary>
        /// The identifier, variable and trailing number stay fixed, so only the qualifier differs
        /// between cases.
        /// </summary>
        private static Velledex.CCS.Configuration.Interfaces.Items.Reference.ItemReference Item(ItemQualifierEnum qualifier) =>
            new Velledex.CCS.Configuration.Interfaces.Items.Reference.ItemReference(new IdedNonValueItemReferenceIdentifier(), new Variable("pressure", 1u), qualifier, 0u);

        [Fact]
        public void ItemQualifiers_BecomeTheDisplayReviewAndInlineElementsOfTheUid()
        {
            var writer = NewWriter();
            var menu = new XElement("Menu");

            // NoLabelItem sets DisplayLabel to false and leaves DisplayUnits to a status element.
            // Values are compared ignoring case.
            var noLabel = writer.WriteReference(menu, Item(ItemQualifierEnum.NoLabelItem), false, new XElement("Parameter"));
            Assert.Equal("false", noLabel.Element("DisplayLabel").Value, true);
            Assert.NotNull(noLabel.Element("DisplayUnits").Element("AttributeStatus"));
            // NoUnitItem is the mirror case: DisplayUnits is false and DisplayLabel holds a
            // status.
            var noUnit = writer.WriteReference(menu, Item(ItemQualifierEnum.NoUnitItem), false, new XElement("Parameter"));
            Assert.Equal("false", noUnit.Element("DisplayUnits").Value, true);
            Assert.NotNull(noUnit.Element("DisplayLabel").Element("AttributeStatus"));
            var displayValue = writer.WriteReference(menu, Item(ItemQualifierEnum.DisplayValueItem), false, new XElement("Parameter"));
            Assert.Equal("true", displayValue.Element("DisplayValue").Value, true);
            // The three display children always come in the order label, value, units.
            Assert.Equal(new[] { "DisplayLabel", "DisplayValue", "DisplayUnits" }, displayValue.Elements().Select(e => e.Name.LocalName));

            // With no qualifier and a plain Menu parent, none of the three display children is
            // decided, so each holds a status.
            var plain = writer.WriteReference(menu, Item(ItemQualifierEnum.NotDefined), false, new XElement("Parameter"));
            Assert.NotNull(plain.Element("DisplayLabel").Element("AttributeStatus"));
            Assert.NotNull(plain.Element("DisplayValue").Element("AttributeStatus"));
            Assert.NotNull(plain.Element("DisplayUnits").Element("AttributeStatus"));

            var review = new XElement("Parameter");
            // For ReviewItem, TryGetReference returns true and writes Review "true" into the
            // element passed by ref. InlineItem gives false.
            Assert.True(writer.TryGetReference(menu, Item(ItemQualifierEnum.ReviewItem), ref review));
            Assert.Equal("true", review.Element("Review").Value, true);
            var noReview = new XElement("Parameter");
            Assert.False(writer.TryGetReference(menu, Item(ItemQualifierEnum.InlineItem), ref noReview));

            // The element ReplaceReference returns holds "true" for an inline item and "false" for
            // a review item.
            Assert.Equal("true", writer.ReplaceReference(menu, Item(ItemQualifierEnum.InlineItem), new XElement("Parameter")).Value, true);
            Assert.Equal("false", writer.ReplaceReference(menu, Item(ItemQualifierEnum.ReviewItem), new XElement("Parameter")).Value, true);
        }

        [Fact]
        public void ItemsOfACollection_ShowTheirValue_AndItemsUnderAReviewElement_AreInReview()
        {
            var writer = NewWriter();
            // An IsCollection child marks the group as a collection, so even an unqualified item
            // gets DisplayValue "true".
            var collection = new XElement("Group", new XElement("IsCollection"));
            Assert.Equal("true", writer.WriteReference(collection, Item(ItemQualifierEnum.NotDefined), false, new XElement("Parameter")).Element("DisplayValue").Value, true);

            // HasReference looks above the Items element it is given: Review "true" on the page
            // puts an unqualified item in review.
            var reviewed = new XElement("Page", new XElement("Review", "true"), new XElement("Items"));
            Assert.True(writer.HasReference(reviewed.Element("Items"), Item(ItemQualifierEnum.NotDefined)));
        }
    }
}
