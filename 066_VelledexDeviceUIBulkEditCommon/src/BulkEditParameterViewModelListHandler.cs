/*
 * Holds parameter objects by string key for callers that may add, remove and read them from
 * several threads. Every member takes one shared lock around the dictionary. The two bulk readers
 * build their copies inside that lock, so callers enumerate a snapshot that later changes leave
 * untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceUI.BulkEdit.Interfaces;

namespace Velledex.DeviceUI.BulkEdit.Common
{
	public class BulkEditParameterViewModelListHandler : IParameterViewModelListHandler, IDisposable
	{
		private readonly object syncRoot = new object();

		private readonly Dictionary<string, IParameterBase> parameterDictionary = new Dictionary<string, IParameterBase>();

		public void Add(string key, IParameterBase parameter)
		{
			if (string.IsNullOrWhiteSpace(key))
			{
				throw new ArgumentNullException("key");
			}

			if (parameter == null)
			{
				throw new ArgumentNullException("parameter");
			}

			lock (syncRoot)
			{
				// A duplicate key is ignored rather than replaced, so the first parameter added
				// under a key stays until it is removed.
				if (!parameterDictionary.ContainsKey(key))
				{
					parameterDictionary.Add(key, parameter);
				}
			}
		}

		public void Remove(string referenceId)
		{
			if (string.IsNullOrWhiteSpace(referenceId))
			{
				throw new ArgumentNullException("referenceId");
			}

			lock (syncRoot)
			{
				if (parameterDictionary.ContainsKey(referenceId))
				{
					parameterDictionary.Remove(referenceId);
				}
			}
		}

		public IParameterBase GetParameter(string referenceId)
		{
			if (string.IsNullOrWhiteSpace(referenceId))
			{
				throw new ArgumentNullException("referenceId");
			}

			// Stays null when the id is not registered, so callers must check for null.
			IParameterBase result = null;

			lock (syncRoot)
			{
				if (parameterDictionary.ContainsKey(referenceId))
				{
					result = parameterDictionary[referenceId];
				}
			}

			return result;
		}

		public List<IParameterBase> GetParameters()
		{
			List<IParameterBase> result;
			lock (syncRoot)
			{
				result = parameterDictionary?.Values?.ToList();
			}

			return result;
		}

		public Dictionary<string, IParameterBase> GetParametersDictionary()
		{
			Dictionary<string, IParameterBase> result;
			lock (syncRoot)
			{
				// Copies only the key-value pairs; the parameter objects are still shared with the
				// handler.
				result = new Dictionary<string, IParameterBase>(parameterDictionary);
			}

			return result;
		}

        public void Dispose()
        {
            lock (syncRoot)
            {
                if (parameterDictionary != null)
                {
                    // Only empties the dictionary; the parameters are not disposed, and the
                    // handler still accepts calls afterwards.
                    parameterDictionary.Clear();
                }
            }
        }
    }
}
