using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;

/// <summary>
/// Manager that manages the attribute providers that manage the attribute services.
/// </summary>
public class AttributeRegistry : ITypeMapper
{
   /// <summary>
   /// Manages the node types that can used for a node and the attribute provider applicable for the assembly
   /// </summary>
   private readonly Dictionary<Type, List<Type>> attributeAndProviderMap;

   /// <summary>
   /// The attribute provider factory
   /// </summary>
   private readonly IAttributeProviderFactory factory;

   /// <summary>
   /// Creates a new instance of the attribute provider manager class.
   /// </summary>
   public AttributeRegistry(IAttributeProviderFactory factory)
   {
      this.attributeAndProviderMap = new Dictionary<Type, List<Type>>();
      this.factory = factory;
   }

   /// <summary>
   /// Gets the providers for a node.
   /// </summary>
   /// <param name="attributeType">Type of the node.</param>
   /// <returns>The attribute providers for the node</returns>
   public IEnumerable<Type> GetMappedTypes(Type attributeType)
   {
      List<Type> typeValues = new List<Type>();
      lock (this.attributeAndProviderMap)
      {
         if (this.attributeAndProviderMap.ContainsKey(attributeType))
         {
            // For a mapped type this returns the stored list itself, not a copy. An unmapped type
            // gets a new empty list.
            typeValues = this.attributeAndProviderMap[attributeType];
         }
      }

      return typeValues;
   }

   /// <summary>
   /// Registers the specified node type with an attribute provider.
   /// </summary>
   /// <param name="attributeType">Node type.</param>
   /// <param name="providerType">Attribute provider type</param>
   public void AddMapping(Type attributeType, Type providerType)
   {
      string supported = null;
      // Registration is refused when the new provider and those already mapped for the type would
      // expose the same readable attribute name. In that case the map is left unchanged.
      if (this.IsAttributeExists(attributeType, providerType, out supported))
      {
         throw new ArgumentException($"Duplicate attributes [ {supported} ] found when registering node {attributeType} with attribute provider {providerType}.");
      }

      bool added = false;
      var providers = this.attributeAndProviderMap;

      lock (providers)
      {
         List<Type> attributes;
         if (!this.attributeAndProviderMap.TryGetValue(attributeType, out attributes))
         {
            attributes = new List<Type>();
            added = true;
         }

         // The list is created and added only on the first registration for a type. Later
         // registrations append to the same list.
         if (added)
         {
            this.attributeAndProviderMap.Add(attributeType, attributes);
         }

         // Registering the same provider twice for a type keeps a single entry. The clash check
         // passes first, because the provider is counted together with itself.
         if(!attributes.Exists(b => b == providerType))
         {
            attributes.Add(providerType);
         }
      }
   }

   /// <summary>
   /// Determines whether the attribute exists for the current attribute provider.
   /// </summary>
   /// <param name="attributeType">type of the node.</param>
   /// <param name="providerType">Type of the provider.</param>
   /// <param name="supported">The supported.</param>
   /// <returns></returns>
   private bool IsAttributeExists(Type attributeType, Type providerType, out string supported)
   {
      bool exist = false;
      supported = string.Empty;

      // collect the new provider together with the providers already registered for the node
      List<Type> providerTypes = new List<Type>() {providerType};
      if (this.attributeAndProviderMap.ContainsKey(attributeType))
      {
         providerTypes.AddRange(this.attributeAndProviderMap[attributeType]);
      }

      // Providers are instantiated here only to collect their readable attribute names.
      IEnumerable<IAttributeProvider> attributeProviders = this.factory.CreateAttributeProviders(providerTypes);
      List<string> readableAttributes = new List<string>();

      foreach (IAttributeProvider provider in attributeProviders)
      {
         readableAttributes.AddRange(provider.GetReadableAttributes());
      }

      // Example: a provider reading A and B plus a registered one reading B and C give four names
      // but only three distinct ones, so a clash is found.
      if (readableAttributes.Count != readableAttributes.Distinct().Count())
      {
         // Each clashing name is listed once, separated by commas. In the example above this gives
         // "B".
         supported = string.Join(",", readableAttributes.GroupBy(s => s).Where(g => g.Count() > 1).Select(g => g.Key).ToArray());
         exist = true;
      }

      return exist;
   }
}
