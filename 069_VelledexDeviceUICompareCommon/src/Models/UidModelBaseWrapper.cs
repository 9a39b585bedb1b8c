/*
 * Abstract view-model base that wraps an IUidBase together with a logger and rejects a null one at
 * construction; subclasses set up their state in Initialize, which the constructor never calls, so
 * whoever creates one must call it.
 */
using System;

using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.Compare.Interfaces;
using Velledex.Utilities.Common.ViewModels;


namespace Velledex.DeviceUI.Compare.Common.Models
{
    public abstract class UidModelBaseWrapper : BaseViewModel, IUidBaseWrapper
    {
        private IUidBase _uid;

        public IUidBase Uid
        {
            get => _uid;
            // Unlike the constructor, this setter does no null check.
            protected set => _uid = value;
        }

        protected UidModelBaseWrapper(IUidBase uid, ILogger logger)
            : base(logger)
        {
            if (uid == null)
            {
                throw new ArgumentNullException(nameof(uid));
            }

            this._uid = uid;
        }

        public abstract void Initialize();
    }
}
