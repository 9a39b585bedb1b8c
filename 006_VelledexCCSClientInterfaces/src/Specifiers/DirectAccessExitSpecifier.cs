/*
 * Carries one flag for leaving direct access; unlike the other specifiers, its setter is public.
 */
using Velledex.CCS.Common.Data;

namespace Velledex.CCS.Client.Interfaces.Specifiers
{
	public class DirectAccessExitSpecifier
	{

		public bool ShouldInvalidateCache { get; set; }
		
		public DirectAccessExitSpecifier(bool shouldInvalidateCache)
		{
			ShouldInvalidateCache = shouldInvalidateCache;
		}
	}
}
