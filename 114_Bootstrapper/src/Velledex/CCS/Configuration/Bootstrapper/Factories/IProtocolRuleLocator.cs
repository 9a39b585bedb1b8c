using Velledex.CCS.Common.Data;
using Velledex.CCS.Configuration.Common.Interfaces;

namespace Velledex.CCS.Configuration.Bootstrapper.Factories
{
    /// <summary>
    /// Registry of protocol rules; rules must be added before LocateRule can return them for a
    /// protocol.
    /// </summary>
    public interface IProtocolRuleLocator
    {
        /**
         * Add a protocol rule to the pool of rules that are available to the
         * Default Value System within the Configuration Service.
         */
        void AddProtocolRule(IProtocolRule protocolRule);

        /**
         * Given an IProtocol, figure out the correct protocol rule
         * from the list of protocol rules, and give you back that rule
         * with which you can build the Default Value for the IProtocol.
         */
        IProtocolRule LocateRule(IProtocol protocol);
    }
}
