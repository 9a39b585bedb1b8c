using System.Collections.Generic;
using Velledex.CCS.Client.Interfaces;

namespace Velledex.DeviceUI.BulkEdit.Interfaces
{
    /// <summary>
    /// A keyed list of the parameters of a bulk edit.
    /// </summary>
    public interface IParameterViewModelListHandler
    {
        /// <summary>Adds a parameter under a key (a key already present keeps its parameter).</summary>
        void Add(string key, IParameterBase parameter);

        /// <summary>Removes the parameter of a reference id.</summary>
        void Remove(string referenceId);

        /// <summary>The parameter of a reference id, or null.</summary>
        IParameterBase GetParameter(string referenceId);

        /// <summary>A copy of the listed parameters.</summary>
        List<IParameterBase> GetParameters();

        /// <summary>The parameters by key.</summary>
        Dictionary<string, IParameterBase> GetParametersDictionary();
    }
}
