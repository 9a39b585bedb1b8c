/*
 * Carries a required status and a root navigation item list, checked once in the constructor and
 * then read-only to outside code because both setters are private.
 */
using Velledex.CCS.Common.Status;
using System;
using System.Collections.Generic;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public class BuildMenuResult
    {
        public Status Status { get; private set; }

        public IEnumerable<IRootNavigationItemViewModel> RootNavigationMenuList { get; private set; }

        public BuildMenuResult(Status status, IEnumerable<IRootNavigationItemViewModel> rootNavigationMenuList)
        {
            if (status == null)
            {
                throw new ArgumentNullException("status");
            }

            this.Status = status;
            // The list is stored as given without a null check, so it may be null.
            this.RootNavigationMenuList = rootNavigationMenuList;
        }
    }
}
