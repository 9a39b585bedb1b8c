/*
 * Contract for updating the named attributes of one node, chosen by its key.
 */
using System.Collections.Generic;

public interface IAttributeUpdater
{
    void UpdateAttributes(NodeKey nodeKey, IEnumerable<string> attributeNames);
}
