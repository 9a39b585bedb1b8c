/*
 * Supplies the frame services that an FDI UIP host needs, implementing IFrame2. The constructor
 * takes ten dependencies, rejects any null one with ArgumentNullException, and stores them. The
 * interface properties then return those objects unchanged, since their setters are private and
 * only the constructor calls them. GetHostingProperties forwards to the hosting properties service
 * on each call.
 */
using System;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
using Fdi.Frame;
using Fdi.Frame.DefaultApplication;
using Fdi.Frame.ImportExport;
using Fdi.Frame.Ui;

namespace Velledex.CCS.UipHosting.UipRenderer.Models
{
    public class UipFrameModel : IFrame2
    {
        #region Fields

        /// <summary>
        /// Assigned only in the constructor, as readonly requires, and checked for null there like
        /// every other dependency.
        /// </summary>
        readonly ILogger logger;
        /// <summary>
        /// Source of the host properties returned by GetHostingProperties.
        /// </summary>
        readonly IUipHostingPropertiesService uipHostingPropertiesService;

        /// <summary>
        /// Backing fields for the frame properties. The constructor fills each with a non-null
        /// value through the private setters, and nothing else writes them.
        /// </summary>
        private ITrace trace;
        private IAuditTrail auditTrail;
        private IFrameUi frameUi;
        private IUserSettings userSettings;
        private Version version;
        /// <summary>
        /// The fully qualified names are the same interfaces that the FileImport, FileExport and
        /// OpenDefaultApplication properties use through the using directives.
        /// </summary>
        private Fdi.Frame.ImportExport.IFileImport fileImport;
        private Fdi.Frame.ImportExport.IFileExport fileExport;
        private Fdi.Frame.DefaultApplication.IOpenDefaultApplication openDefaultApplication;

        #endregion Fields



        #region IFrame members

        /// <summary>
        /// See <see cref="ITrace">ITrace in the Frame Interface Specification.</see>
        /// </summary>
        public ITrace Trace
        {
            get { return this.trace; }
            // Private setter: only the constructor assigns it, which keeps the property fixed for
            // the model's lifetime. The same holds for every frame property below.
            private set { this.trace = value; }
        }

        /// <summary>
        /// See <see cref="IAuditTrail">IAuditTrail in the Frame Interface Specification.</see>
        /// </summary>
        public IAuditTrail AuditTrail
        {
            get { return this.auditTrail; }
            private set { this.auditTrail = value; }
        }

        /// <summary>
        /// See <see cref="IFrameUi">IFrameUi in the Frame Interface Specification.</see>
        /// </summary>
        public IFrameUi FrameUi
        {
            get { return this.frameUi; }
            private set { this.frameUi = value; }
        }

        /// <summary>
        /// See <see cref="IUserSettings">IUserSettings in the Frame Interface Specification.</see>
        /// </summary>
        public IUserSettings UserSettings
        {
            get { return this.userSettings; }
            private set { this.userSettings = value; }
        }

        /// <summary>
        /// See <see cref="Version">Version in the Frame Interface Specification.</see>
        /// </summary>
        public Version Version
        {
            get { return this.version; }
            private set { this.version = value; }
        }

        /// <summary>
        /// See <see cref="IFileImport">IFileImport in the Frame Interface Specification.</see>
        /// </summary>
        public IFileImport FileImport
        {
            get { return this.fileImport; }
            private set { this.fileImport = value; }
        }

        /// <summary>
        /// See <see cref="IFileExport">IFileExport in the Frame Interface Specification.</see>
        /// </summary>
        public IFileExport FileExport
        {
            get { return this.fileExport; }
            private set { this.fileExport = value; }
        }

        /// <summary>
        /// Returns the object passed in as openDefaultApplicationService, fixed at construction
        /// like the other frame members.
        /// </summary>
        public IOpenDefaultApplication OpenDefaultApplication
        {
            get { return this.openDefaultApplication; }
            private set { this.openDefaultApplication = value; }
        }

        #endregion IFrame members

        #region Constructor

        /// <summary>
        /// Parameter names differ from the property names: fileExportService, fileImportService and
        /// openDefaultApplicationService feed FileExport, FileImport and OpenDefaultApplication.
        /// </summary>
        public UipFrameModel(IAuditTrail auditTrail,
            ILogger logger,
            IFrameUi frameUi,
            ITrace trace,
            IUserSettings userSettings,
            Version version,
            IFileExport fileExportService,
            IFileImport fileImportService,
            IOpenDefaultApplication openDefaultApplicationService,
            IUipHostingPropertiesService uipHostingPropertiesService)
        {
            // Checks run in parameter order before anything is stored, so the exception names the
            // first null argument. For example, with both trace and version null it names trace,
            // and no field is set.
            if (auditTrail == null) throw new ArgumentNullException("auditTrail");
            if (logger == null) throw new ArgumentNullException("logger");
            if (frameUi == null) throw new ArgumentNullException("frameUi");
            if (trace == null) throw new ArgumentNullException("trace");
            if (userSettings == null) throw new ArgumentNullException("userSettings");
            // Version is a class, so a missing version is rejected here like the service
            // interfaces.
            if (version == null) throw new ArgumentNullException("version");
            if (fileExportService == null) throw new ArgumentNullException("fileExportService");
            if (fileImportService == null) throw new ArgumentNullException("fileImportService");
            if (openDefaultApplicationService == null) throw new ArgumentNullException("openDefaultApplicationService");
            if (uipHostingPropertiesService == null) throw new ArgumentNullException("uipHostingPropertiesService");


            // Properties are set through their private setters, while logger and
            // uipHostingPropertiesService, being readonly fields, are assigned directly.
            this.AuditTrail = auditTrail;
            this.logger = logger;
            this.FrameUi = frameUi;
            this.Trace = trace;
            this.UserSettings = userSettings;
            this.Version = version;
            this.FileExport = fileExportService;
            this.FileImport = fileImportService;
            this.OpenDefaultApplication = openDefaultApplicationService;
            this.uipHostingPropertiesService = uipHostingPropertiesService;
        }

        #endregion Constructor



        /// <summary>
        /// Nothing is cached here: each call asks uipHostingPropertiesService again and returns its
        /// list as is.
        /// </summary>
        public Fdi.FdiList<Fdi.Frame.HostProperty> GetHostingProperties()
        {
            return uipHostingPropertiesService.GetHostProperties();
        }
    }
}
