/*
 * Points at a model node through a path string.
 */
using System;
using Velledex.CCS.Common.Data;

namespace Velledex.CCS.Client.Interfaces.Specifiers
{

	public class GenericNodeSpecifier : IModelSpecifier
	{

		public string Path { get; private set; }

		public GenericNodeSpecifier(string sPath)
		{
			// Null and empty paths throw ArgumentException; whitespace-only paths are accepted.
			if (String.IsNullOrEmpty(sPath))
			{
				throw new ArgumentException(
					$"Path is null or empty");
			}
			Path = sPath;
		}
	}
}
