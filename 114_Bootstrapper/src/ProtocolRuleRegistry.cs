/*
 * Maps each protocol's runtime type to the single protocol rule that handles it; rules are added
 * through AddProtocolRule and found through LocateRule. A duplicate registration and an unknown
 * protocol both raise a StatusException with the UnsupportedProtocol code.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Bootstrapper.Factories;
using Velledex.CCS.Configuration.Common.Interfaces;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;

public class ProtocolRuleRegistry : IProtocolRuleLocator
{
    private readonly Dictionary<Type, IProtocolRule> m_protocolRuleDictionary = new Dictionary<Type, IProtocolRule>();

    public void AddProtocolRule(IProtocolRule protocolRule)
    {
        // The key is the exact runtime type of the rule's Protocol object, so a class derived from
        // a registered protocol needs its own entry.
        var protocolType = protocolRule.Protocol.GetType();

        if (!m_protocolRuleDictionary.ContainsKey(protocolType))
        {
            m_protocolRuleDictionary.Add(protocolType, protocolRule);
        }
        else
        {
            throw new StatusException(new ConfigurationStatus(Velledex.CCS.Common.Status.StatusCodes.ConfigurationStatusCode
                    .UnsupportedProtocol), $"protocol [{protocolType}] already added");
        }
    }

    /// <summary>
    /// Matching uses only the concrete type, so an unregistered protocol, even a subclass of a
    /// registered one, throws rather than returning null.
    /// </summary>
    public IProtocolRule LocateRule(IProtocol protocol)
    {
        var type = protocol.GetType();

        if (m_protocolRuleDictionary.ContainsKey(type))
        {
            return m_protocolRuleDictionary[type];
        }

        throw new StatusException(new ConfigurationStatus(Velledex.CCS.Common.Status.StatusCodes.ConfigurationStatusCode.UnsupportedProtocol), $"Unknown protocol [{type}]");
    }
}
