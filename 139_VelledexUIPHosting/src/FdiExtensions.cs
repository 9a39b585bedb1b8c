/*
 * Adds ToFullString to MonitoredItemId and SubscriptionId. It reads a property named Id from the
 * identifier's base type by reflection, treats it as a Guid, and returns its text form. Both
 * overloads follow the same steps and fallbacks.
 */
namespace Velledex.UIPHosting
{
    using System;
    using System.Reflection;
    using Velledex.CCS.InformationModel.Interfaces;
    using Velledex.CCS.InformationModel.Interfaces.Specifiers;
    using Fdi.DataTypes;
    using Fdi.DeviceAccess;
    using Fdi.Frame;

    /// <summary>
    /// Extension methods for FDI identifiers
    /// </summary>
    public static class FdiExtensions
    {
        /// <summary>
        /// Convert MonitoredItemId to full string representative
        /// </summary>
        /// <param name="id">Node ID</param>
        /// <returns>String</returns>
        public static string ToFullString(this MonitoredItemId id)
        {
            // BaseType is null only for object and interface types. In that case the plain
            // ToString result is returned.
            var type = typeof(MonitoredItemId).BaseType;
            if (type == null)
            {
                return id.ToString();
            }

            // The flags accept public or non-public and static or instance properties, so a
            // non-public Id is found as well.
            var property = type.GetProperty("Id", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance);
            if (property != null)
            {
                // The value must be a Guid: another type throws InvalidCastException, and a null
                // value throws when unboxed. Guid.ToString gives the 36-character hyphenated form.
                var idObject = (Guid)property.GetValue(id);
                return idObject.ToString();
            }

            // An empty string means no Id property was found. This is distinct from the ToString
            // fallback above.
            return string.Empty;
        }

        /// <summary>
        /// Convert SubscriptionId to full string representative
        /// </summary>
        /// <param name="id">Subscription ID</param>
        /// <returns>String</returns>
        public static string ToFullString(this SubscriptionId id)
        {
            // Same steps as the MonitoredItemId overload, with the same three possible outcomes.
            var type = typeof(SubscriptionId).BaseType;
            if (type == null)
            {
                return id.ToString();
            }

            var property = type.GetProperty("Id", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance);
            if (property != null)
            {
                var idObject = (Guid)property.GetValue(id);
                return idObject.ToString();
            }

            return string.Empty;
        }
    }
}
