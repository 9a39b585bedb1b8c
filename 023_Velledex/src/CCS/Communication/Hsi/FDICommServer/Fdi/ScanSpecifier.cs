/*
 * Carries one scan request against a host path: the identify request that started it, a hierarchy
 * root assigned from outside, and a completion status that starts as NotInitialized.
 */
using Velledex.CCS.Communication.Hsi.Hierarchy;
using Velledex.CCS.Communication.Hsi.Interfaces;

namespace Velledex.CCS.Communication.Hsi.FDICommServer.Fdi
{
	public class ScanSpecifier : HostSpecifierBase
	{
		private ScanServiceErrorCode _completionStatus;

		private readonly object _lock = new object();

		public readonly HsiRequestBase IdentifyHsiRequest;

		private HierarchyItem _root;

		public ScanServiceErrorCode CompletionStatus
		{
			get
			{
				return _completionStatus;
			}
			set
			{
				lock (_lock)
				{
					_completionStatus = value;
				}
			}
		}

		public HierarchyItem Items
		{
			get
			{
				return _root;
			}
			set
			{
				_root = value;
			}
		}

		public ScanSpecifier(HsiRequestBase identifyHsiRequest, uint timeoutMs, string hostPath)
			: base(timeoutMs, hostPath)
		{
			IdentifyHsiRequest = identifyHsiRequest;
			// The status is set through the property, so this first write happens under the same
			// lock as later updates.
			CompletionStatus = ScanServiceErrorCode.NotInitialized;
		}

		public override void RequestTimeout(object state)
		{
		}
	}
}
