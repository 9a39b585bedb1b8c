/*
 * Base class for node entries that pair a system id and label with a data source and expose a view
 * and a model handler supplied by subclasses. The synchronous View property runs the subclass's
 * async GetNodeView on the thread pool and blocks until it finishes. Matching against a node
 * specifier compares the id and the data source, and Dispose drops the cached view and the id.
 */
using System;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.Utilities.Common;
using Velledex.Utilities.Common.ViewModels;

namespace Velledex.DeviceScreens.ViewModel.NodeSelection
{
    /// <summary>
    /// Implementation of <see cref="INodeInformation"/>
    /// </summary>
    public abstract class NodeInformation : BaseViewModel, INodeInformation, INodeInformationHandler
    {
        private readonly ViewDataSource _viewDataSource;
        private string label;
        private SystemId systemId;
        /// <summary>
        /// Filled by subclasses in GetNodeView; Dispose resets it to null, so the next View read
        /// builds it again.
        /// </summary>
        protected IView _view;
        private string description;

        /// <summary>
        /// Gets the view asynchronously
        /// </summary>
        /// <returns>A <see cref="IView"/></returns>
        protected abstract Task<IView> GetNodeView();

        /// <summary>
        /// Gets the <see cref="INodeModelHandler"/>
        /// </summary>
        /// <returns>A hanlder of the type <see cref="INodeModelHandler"/></returns>
        protected abstract INodeModelHandler GetNodeModelHandler();

        /// <inheritdoc/>
        public string Label
        {
            get => label;
            private set => label = value;
        }

        /// <inheritdoc/>
        public SystemId SystemId
        {
            get => systemId;
            private set => systemId = value;
        }

        /// <inheritdoc/>
        public IView View => Task.Run(() => GetNodeView()).GetAwaiter().GetResult();

        /// <inheritdoc/>
        public ViewDataSource ViewDataSource => _viewDataSource;

        /// <inheritdoc/>
        public INodeModelHandler NodeModelHandler => GetNodeModelHandler();

        /// <inheritdoc/>
        public string Description { get => description; set => description = value; }

        /// <exception cref="ArgumentNullException">Throws if systemId or label are null oder empty</exception>
        public NodeInformation(SystemId systemId, string label, ViewDataSource viewDataSource)
        {
            if (systemId == null)
            {
                throw new ArgumentNullException(nameof(systemId));
            }

            // An empty label is rejected as well, still with ArgumentNullException; viewDataSource
            // is not checked.
            if (string.IsNullOrEmpty(label))
            {
                throw new ArgumentNullException(nameof(label));
            }

            this.SystemId = systemId;
            this.Label = label;
            this._viewDataSource = viewDataSource;
        }

        /// <inheritdoc/>
        public bool Equals(INodeSpecifier other)
        {
            // Label and Description play no part: a match needs both the id and the data source to
            // be equal by ==.
            return other.NodeSystemId == this.SystemId && other.NodeViewDataSource == this.ViewDataSource;
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            this._view = null;
            this.SystemId = null;
        }
    }
}
