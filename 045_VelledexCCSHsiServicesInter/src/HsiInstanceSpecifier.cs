using System;

namespace Velledex.CCS.HsiServices.Interfaces
{
    /// <summary>
    /// Specifies HSI provider instance type for the given HSI SID. <br />
    /// This class is data transfer object (DTO) type for communication between HSI services and HSI resolver.
    /// They are lightweight classes exclusively used like .NET structures or enumerators, they don't have behaviors like methods.
    /// </summary>
    public class HsiInstanceSpecifier
    {
        /// <summary>
        /// Construct HsiInstanceSpecifier to return instance specifying HSI provider instance type and corresponding HSI SID
        /// </summary>
        /// <param name="hsiProviderType">HSI provider Type, it should be a class inherits from HsiProviderBase</param>
        /// <param name="sid">HsiSID structure instance</param>
        public HsiInstanceSpecifier(Type hsiProviderType, HsiSid sid)
        {
            // Neither argument is checked here, so a null type or SID is kept as given.
            HsiProviderType = hsiProviderType;
            HsiSid = sid;
        }

        /// <summary>
        /// HSI SID
        /// </summary>
        public HsiSid HsiSid { get; private set; }

        /// <summary>
        /// Type of HSI provider, it should be a class inherits from HsiProviderBase
        /// </summary>
        public Type HsiProviderType { get; private set; }
    }
}
