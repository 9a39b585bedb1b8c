/*
 * Creates the FDI frame model for a hosted UIP. The constructor validates and stores the frame
 * services: file export and import, default application launcher, hosting properties, user
 * settings factory, trace and logger. Each Create call first obtains a user settings object for
 * the given call context and UIP id. It then builds a UipFrameModel that combines those settings
 * with the per-call audit trail, frame UI and version, plus the shared services.
 */
using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Models;
using Fdi.Frame;
using Fdi.Frame.DefaultApplication;
using Fdi.Frame.ImportExport;
using Fdi.Frame.Ui;

namespace Velledex.CCS.UipHosting.UipRenderer.Factories
{
    /// <summary>
    /// Factory that creates FDI Frame
    /// </summary>
    public class UipFrameModelFactory : IUipFrameModelFactory
    {
        /// <summary>
        /// These services are shared by every frame model the factory creates. Only the user
        /// settings factory is called during Create itself; the others are passed through.
        /// </summary>
        private readonly ITrace _trace;
        private readonly IUipHostingPropertiesService _uipPropertiesService;
        private readonly IUserSettingsFactory _userSettingsFactory;
        private readonly IOpenDefaultApplication _openDefaultApplication;
        private readonly IFileExport _fileExportService;
        private readonly IFileImport _fileImportService;
        private readonly ILogger _logger;

        /// <summary>
        /// All seven parameters are required. The checks do not follow parameter order: if both
        /// openDefaultApplication and fileExportService are null, the exception names
        /// fileExportService.
        /// </summary>
        public UipFrameModelFactory(IOpenDefaultApplication openDefaultApplication, IFileExport fileExportService, IFileImport fileImportService, IUipHostingPropertiesService uipHostingPropertiesService, IUserSettingsFactory userSettingsFactory, ITrace trace, ILogger logger)
        {
            if (fileExportService == null)
            {
                throw new ArgumentNullException("fileExportService");
            }

            if (fileImportService == null)
            {
                throw new ArgumentNullException("fileImportService");
            }

            if (openDefaultApplication == null)
            {
                throw new ArgumentNullException("openDefaultApplication");
            }

            if (uipHostingPropertiesService == null)
            {
                throw new ArgumentNullException("uipHostingPropertiesService");
            }

            if (userSettingsFactory == null)
            {
                throw new ArgumentNullException("userSettingsFactory");
            }

            if (trace == null)
            {
                throw new ArgumentNullException("trace");
            }

            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            _fileExportService = fileExportService;
            _fileImportService = fileImportService;
            _openDefaultApplication = openDefaultApplication;
            _uipPropertiesService = uipHostingPropertiesService;
            _userSettingsFactory = userSettingsFactory;
            _trace = trace;
            _logger = logger;
        }

        public IFrame2 Create(IAuditTrail auditTrail, IFrameUi frameUi, Version version, CallContext callContext, Guid uipId)
        {
            // The settings factory is called on every Create, and only callContext and uipId reach
            // it. The settings object exists before the frame model is constructed, because the
            // model receives it as an argument.
            var userSettings = _userSettingsFactory.CreateUserSettings(callContext, uipId);
            // The remaining Create arguments (auditTrail, frameUi and version) go straight into
            // the frame model with no checks here.
            return new UipFrameModel(auditTrail, _logger, frameUi, 
                _trace, userSettings, version,
                _fileExportService, _fileImportService,
                _openDefaultApplication, _uipPropertiesService);
        }
    }
}
