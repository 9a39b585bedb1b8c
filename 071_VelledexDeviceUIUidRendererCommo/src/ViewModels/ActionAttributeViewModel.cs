/*
 * Lazily loads and caches an action list for a named view model tied to a base node, leaving the
 * loading itself to a subclass. The first GetActions call runs InternalGetActions, and later calls
 * return the same cached list.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;

using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.Utilities.Common.ViewModels;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    public abstract class ActionAttributeViewModel : BaseViewModel
    {
        private readonly string _name;
        private readonly IBaseNode _baseNode;
        /// <summary>
        /// Stays null until a load returns a non-null list, then is returned by every later call.
        /// </summary>
        private List<IAction> _actions;
        public string Name { get => _name; }
        public IBaseNode BaseNode { get => _baseNode; }

        protected ActionAttributeViewModel(string name, IBaseNode baseNode, ILogger logger) : base(logger)
        {
            _name = name;
            _baseNode = baseNode;
        }

        public async Task<List<IAction>> GetActions()
        {
            // If InternalGetActions returns null or throws, nothing is cached, so the next call
            // loads again.
            if (_actions == null)
            {
                _actions = await InternalGetActions();
            }
            return _actions;
        }
        /// <summary>
        /// Gets the actions
        /// </summary>
        /// <returns>Actions</returns>
        [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1623:PropertySummaryDocumentationMustMatchAccessors", Justification = "Action does not return flag or error")]
        protected abstract Task<List<IAction>> InternalGetActions();
    }
}
