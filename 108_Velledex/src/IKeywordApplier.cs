/*
 * Contract shaped like IElementUpdater's method plus an AttributeKeyword argument; any results
 * come back through side effects and the by-reference read info.
 */
using System.Xml.Linq;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Specifiers;

public interface IKeywordApplier
{
    void ApplyKeyword(XElement specifier, XElement element, Reference reference, NodeContext context, AttributeKeyword keyword, ref AttributeReadInfo readInfo);
}
