/*
 * Chooses a subscribe-children handler for an item type and attribute type. Only Generic items
 * with one of the listed attributes yield a handler. Each such handler is a
 * GenericValueSubscribeChildrenHandler, built with the trace and an attribute name string. Every
 * other combination returns null, so callers must check the result.
 */
using Fdi.Frame;
using Fdi.DeviceAccess;

namespace Velledex.UIPHosting
{
    public class SubscribeChildrenHandlerLocator
    {
        /// <summary>
        /// The locator hands this trace to every handler it creates; its own not-found message goes
        /// to the console instead.
        /// </summary>
        private readonly ITrace trace;

        public SubscribeChildrenHandlerLocator(ITrace trace)
        {
            this.trace = trace;
        }

        public ISubscribeChildrenHandler GetSubscribeChildrenHandler(
            MonitoredItemTypeEnum itemType,
            AttributeType attributeType,
            bool isTopLevel = false)
        {
            // Each call builds a new handler instance; nothing is cached between calls.
            switch (itemType)
            {
                case MonitoredItemTypeEnum.Generic:
                    {
                        switch (attributeType)
                        {
                            case AttributeType.Value:
                            case AttributeType.LocalValue:
                                // Value and LocalValue both map to the name "Value", e.g.
                                // (Generic, LocalValue) yields a handler for "Value". Every other
                                // case passes its own attribute name.
                                return new GenericValueSubscribeChildrenHandler(this.trace, "Value");

                            case AttributeType.Name:
                                return new GenericValueSubscribeChildrenHandler(this.trace, "Name");

                            case AttributeType.Label:
                                return new GenericValueSubscribeChildrenHandler(this.trace, "Label");

                            case AttributeType.Handling:
                                return new GenericValueSubscribeChildrenHandler(this.trace, "Handling");

                            case AttributeType.Help:
                                return new GenericValueSubscribeChildrenHandler(this.trace, "Help");

                            case AttributeType.VariableType:
                                return new GenericValueSubscribeChildrenHandler(this.trace, "VariableType");

                            case AttributeType.ScalingFactor:
                                return new GenericValueSubscribeChildrenHandler(this.trace, "ScalingFactor");

                            case AttributeType.ListOfRanges:
                                return new GenericValueSubscribeChildrenHandler(this.trace, "ListOfRanges");

                            case AttributeType.Units:
                                return new GenericValueSubscribeChildrenHandler(this.trace, "Units");

                            case AttributeType.EnumeratedItemSet:
                                return new GenericValueSubscribeChildrenHandler(this.trace, "EnumeratedItemSet");

                            case AttributeType.EnumeratedItemValue:
                                return new GenericValueSubscribeChildrenHandler(this.trace, "EnumeratedItemValue");

                            case AttributeType.BitEnumeratedItemSet:
                                return new GenericValueSubscribeChildrenHandler(this.trace, "BitEnumeratedItemSet");

                            case AttributeType.ValueRank:
                                return new GenericValueSubscribeChildrenHandler(this.trace, "ValueRank");

                            case AttributeType.ArrayDimensions:
                                return new GenericValueSubscribeChildrenHandler(this.trace, "ArrayDimensions");
                        }

                        // A Generic item with an attribute not listed above returns null here,
                        // without the console message below.
                        return null;
                    }
            }

            // Reached only for item types other than Generic; the message goes to standard output,
            // not to the trace.
            System.Console.WriteLine("Could not find handler for [{0}, {1}]", itemType, attributeType);
            return null;
        }
    }
}
