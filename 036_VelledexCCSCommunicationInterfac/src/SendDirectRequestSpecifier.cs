using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.HsiServices.Interfaces;

namespace Velledex.CCS.Communication.Interfaces
{
    /// <summary>
    /// Send specifier for a direct request through the HSI manager, adding the HSI session and
    /// communication path to the base send data.
    /// </summary>
    public class SendDirectRequestSpecifier : SendRequestSpecifier
    {
        /// <summary>
        /// Hsi_Sid
        /// </summary>
        public HsiSid HsiSid { get; set; }

        /// <summary>
        /// Gets or sets comm path
        /// </summary>
        public string CommPath { get; set; }

        /// <summary>
        /// Specifier for sendDirectRequest to hsi manager.
        /// </summary>
        /// <param name="hsiSid"></param>
        /// <param name="commPath"></param>
        /// <param name="device"></param>
        /// <param name="request"></param>
        /// <param name="context"></param>
        public SendDirectRequestSpecifier(HsiSid hsiSid, string commPath, SystemId device, RequestBase request, CallContext context) : base(device, request, context)
        {
            // The base constructor has already run before these checks, so a null argument throws
            // only after the base object is built.
            if (hsiSid == null)
            {
                throw new ArgumentNullException("hsiSid");
            }

            // An empty commPath is accepted; only null is rejected.
            if (commPath == null)
            {
                throw new ArgumentNullException("commPath");
            }

            // device and request are checked here because SendRequestSpecifier itself accepts
            // nulls for them.
            if (device == null)
            {
                throw new ArgumentNullException("device");
            }

            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            this.HsiSid = hsiSid;
            this.CommPath = commPath;
        }
    }
}
