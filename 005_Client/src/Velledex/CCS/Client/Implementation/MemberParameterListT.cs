/*
 * Holds a list of parameter items that XML serialization reads and writes, and turns it into a
 * list where member parameters are wrapped in descriptors. CollectParameters flattens the items,
 * passes non-member items through in order, and wraps each member parameter with the four
 * caller-supplied values and a flag saying whether the list has more than one item.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.Client.Implementation
{
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.Serializable()]
	public class MemberParameterListT : BaseTListT
	{
		private ParameterItem[] items;

		/// <summary>
		/// Each element name maps to its own type, so one array can hold a mix of item kinds.
		/// </summary>
		[System.Xml.Serialization.XmlElementAttribute("AttributeStatus", typeof(AttributeStatusT))]
		[System.Xml.Serialization.XmlElementAttribute("ElementStatus", typeof(ElementStatusT))]
		[System.Xml.Serialization.XmlElementAttribute("MemberParameter", typeof(MemberParameterT))]
		public override ParameterItem[] Items {
			get {
				return this.items;
			}
			set {
				this.items = value;
			}
		}

		public object CollectParameters(StringOrStatusT productInformationStr, StringOrStatusT versionStr, StringOrStatusT protocolVersionStr,StringOrStatusT detailsLevelStr)
		{
			object returnObj = FlattenItems();
			var memberParameterList = returnObj as List<ParameterItem>;

			// A result that is not a parameter list is returned unchanged and nothing is wrapped.
			if (memberParameterList == null) {
				return returnObj;
			}

			// Status items count too, so one member parameter plus one status item gives true.
			var hasMultiple = memberParameterList.Count > 1;
			var parameterItems = new List<ParameterItem>();
			foreach (var item in memberParameterList) {
				var memberParameter = item as MemberParameterT;
				if (memberParameter == null)
				{
					// Non-member items keep their position in the result.
					parameterItems.Add(item);
					continue;
				}

				parameterItems.Add(new ParameterDescriptor(memberParameter, productInformationStr, versionStr, protocolVersionStr,detailsLevelStr, hasMultiple));
			}

			return parameterItems;
		}
  }
}
