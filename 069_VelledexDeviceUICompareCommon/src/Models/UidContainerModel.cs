/*
 * Wraps a UID and compares instances by a display name taken from the UID's browse path, with the
 * text before the first '(' (or, if there is none, the first '_') stripped off. Only GetHashCode
 * stores that name in BrowseName, and GetBrowseName returns the stored value once it is set.
 * Layout content is cached in UidContent after a successful fetch, and GetItems reads it to list
 * child UIDs, running the synchronous library calls on the thread pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.Compare.Interfaces;

namespace Velledex.DeviceUI.Compare.Common.Models
{
	public class UidContainerModel : UidModelBaseWrapper
		, IUidContainerModel
	{
		protected string BrowseName;

		protected IUidContent UidContent;

		#region Constructors

		public UidContainerModel(IUidBase uid, ILogger logger)
			: base(uid, logger)
		{ }

		#endregion

		#region Public Methods

		public virtual string GetBrowseName()
		{
			var browseName = string.Empty;

			if (!string.IsNullOrEmpty(this.BrowseName))
			{
				return this.BrowseName;
			}

			if (!(this.Uid is IUidLayoutSummary))
			{
				return browseName;
			}

			var browsePath = ((IUidLayoutSummary)this.Uid).GetBrowsePath();

			if (!browsePath.Status.IsSuccessful)
			{
				return browseName;
			}

			browseName = browsePath.Data;

			// Example: "Main(Left)" gives index 4 and prefix "Main", leaving "(Left)". "Main_Left"
			// gives "_Left". The separator stays in the result, and a separator at index 0 gives
			// an empty prefix and no change.
			var separatorIndex = browseName.IndexOf('(');
			var layoutPrefix = string.Empty;

			if (separatorIndex == -1)
			{
				separatorIndex = browseName.IndexOf('_');
			}

			if (separatorIndex != -1)
			{
				layoutPrefix = browseName.Remove(separatorIndex);
			}

			if (!string.IsNullOrEmpty(layoutPrefix))
			{
				// Replace removes every occurrence of the prefix, not only the leading one.
				browseName = browseName.Replace(layoutPrefix, "");
			}

			return browseName;
		}

		public virtual async Task<IEnumerable<IUidBase>> GetItems()
		{
			var allItems = new List<IUidBase>();

			if (this.Uid is IUidLayout<IUidLayoutContent>)
			{
				await this.GetContent().ConfigureAwait(false);

				// GetContent leaves UidContent null when the fetch failed, so an empty list is
				// returned.
				if (this.UidContent == null)
				{
					return allItems.AsEnumerable();
				}

				var containerResult = await Task.Run(() => this.GetSubUidContentItems()).ConfigureAwait(false);
				if (containerResult.Status.IsSuccessful)
				{
					allItems.AddRange(containerResult.ItemsList.Select(item => item.Data));
				}
			}

			return allItems.AsEnumerable();
		}

		public virtual async Task<IUidContent> GetContent()
		{
			if (this.UidContent == null)
			{
				// The cast throws if Uid is not a layout, which is why GetItems checks the type
				// first. Content is stored only on success, so a failed fetch is tried again on
				// the next call.
				var getResult = await Task.Run(() => ((IUidLayout<IUidLayoutContent>) Uid).GetContent())
				                          .ConfigureAwait(false);

				if (getResult.Status.IsSuccessful)
				{
					this.UidContent = getResult.Data;
				}
			}

			return this.UidContent;
		}

		#endregion

		#region Overrides of UidModelBase

		public override void Initialize()
		{
			// The result is not stored here.
			this.GetBrowseName();
		}

		#endregion

		#region Operators and Conversions

		public bool Equals(UidContainerModel uidModelBaseWrapper)
		{
			return this == uidModelBaseWrapper;
		}

		public override bool Equals(object other)
		{
			// Any other type becomes null here and compares unequal.
			return this.Equals(other as UidContainerModel);
		}

		public override int GetHashCode()
		{
			if (string.IsNullOrEmpty(this.BrowseName))
			{
				this.BrowseName = this.GetBrowseName();
			}
			return this.BrowseName.GetHashCode();
		}

		public static bool operator ==(UidContainerModel uidModel1, UidContainerModel uidModel2)
		{
			// If both are null, or both are same instance, return true.
			if (ReferenceEquals(uidModel1, uidModel2))
			{
				return true;
			}

			// If one is null, but not both, return false.
			if (((object)uidModel1 == null) || ((object)uidModel2 == null))
			{
				return false;
			}

			// Return true if the fields match:
			var browseName1 = uidModel1.GetBrowseName();
			var browseName2 = uidModel2.GetBrowseName();
			// Empty names never match, except for the same instance, which the reference check
			// above already handled.
			if (string.IsNullOrEmpty(browseName1))
			{
				return false;
			}

			if (string.IsNullOrEmpty(browseName2))
			{
				return false;
			}

			return browseName1.Equals(browseName2);
		}

		public static bool operator !=(UidContainerModel uidModel1, UidContainerModel uidModel2)
		{
			return !(uidModel1 == uidModel2);
		}

		#endregion

		#region private methods
		private ResultList<IUidBase> GetSubUidContentItems()
		{
			return ((IUidLayoutContent)UidContent).GetItems();
		}

		#endregion
	}
}
