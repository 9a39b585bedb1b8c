/*
 * A toolbar entry that pairs a required context menu provider with an optional name, command and
 * icon bitmap, and takes charge of disposing that bitmap. One constructor sets everything. The
 * other takes only the provider and leaves Name, Command and Icon null until they are assigned.
 * Disposal follows the standard pattern, with a finalizer as a fallback.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Input;

using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens.Common.Toolbar
{
    [ExcludeFromCodeCoverage]
    public class ActionsToolbarItem : IDeviceScreenToolbarItem, IDisposable
    {
        private readonly IContextMenuProvider _contextMenuProvider;

        private bool _disposed;

        private string _name;
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        private ICommand _command;
        public ICommand Command
        {
            get { return _command; }
            set { _command = value; }
        }

        private Bitmap _iconBitmap;
        public Bitmap Icon
        {
            get { return _iconBitmap; }
            set { _iconBitmap = value; }
        }

        /// <summary>
        /// Only the provider is checked. Name, command and bitmap may be null.
        /// </summary>
        public ActionsToolbarItem(IContextMenuProvider contextMenuProvider, string name, ICommand command, Bitmap iconBitmap)
        {
            if (contextMenuProvider == null)
            {
                throw new ArgumentNullException(nameof(contextMenuProvider));
            }

            _contextMenuProvider = contextMenuProvider;
            Name                 = name;
            Command              = command;
            Icon                 = iconBitmap;
        }
        /// <summary>
        /// This constructor should be used with context sensitive menu icons that are defined in XAML
        /// Icon, Name, Command must be same across contextMenus for same buttons expecially items which Top buttonLevel
        /// </summary>
        /// <param name="contextMenuProvider"></param>
        public ActionsToolbarItem(IContextMenuProvider contextMenuProvider)
        {
            if (contextMenuProvider == null)
            {
                throw new ArgumentNullException(nameof(contextMenuProvider));
            }

            _contextMenuProvider = contextMenuProvider;
        }
        /// <summary>
        /// Returns the provider given at construction. The field is readonly, so the value never
        /// changes.
        /// </summary>
        public IContextMenuProvider GetContextMenuProvider()
        {
            return _contextMenuProvider;
        }

        public void Dispose()
        {
            Dispose(true);
            // Once disposed explicitly, the finalizer is no longer needed. It would also return
            // early here because _disposed is already set.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                // The bitmap is disposed only on the explicit path. From the finalizer it is just
                // dropped, because finalization order between objects is not guaranteed.
                if (Icon != null)
                {
                    Icon.Dispose();
                }
            }

            // Cleared on both paths, so a later read of Icon returns null rather than a disposed
            // bitmap.
            Icon = null;

            _disposed = true;
        }

        /// <summary>
        /// Runs only if Dispose was never called and so never suppressed finalization.
        /// </summary>
        ~ActionsToolbarItem()
        {
            Dispose(false);
        }
    }
}
