/*
 * Loads a UIP assembly from a file path, finds its entry type and turns an instance of it into an
 * element that WPF can display. Failures are reported as a GetUipControlInstanceResult with a
 * status code rather than thrown. GetUipControlInstanceAsync checks that the file exists, loads
 * the assembly and reflects its types, then passes them to LoadAssemblyAttributesAsync. That
 * method picks the first type marked with UIPActivationClassAttribute, or with an attribute whose
 * type name contains that text and whose instance casts to IDtmUiFunction. The chosen type is
 * instantiated on the injected dispatcher's thread, and Windows Forms controls are wrapped in a
 * WindowsFormsHost. Each failing stage is logged through the shared logger and mapped to its own
 * error code.
 */
namespace Velledex.CCS.UipHosting.UipRenderer.Common
{
    #region Usings

    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status;
    using Velledex.CCS.UipHosting.Interfaces;
    using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
    using Velledex.CCS.UipHosting.UipRenderer.Logging;
    using Velledex.CCS.UipHosting.UipRenderer.Resources;
    using Fdi.Dtm.Ui;
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Forms.Integration;
    using WindowsFormsUserControl = System.Windows.Forms.UserControl;
    using WpfUserControl = System.Windows.Controls.UserControl;
    #endregion

    /// <summary>
    /// The UipControlService for loading and retrieving an instance of UIP through the UIP Assembly
    /// </summary>
    public class UipControlService : IUipControlService
    {
        #region Private Variables
        /// <summary>
        /// Dispatcher of the UI thread the control is built on; WPF and hosted Windows Forms
        /// controls are bound to the thread that creates them.
        /// </summary>
        private readonly System.Windows.Threading.Dispatcher dispatcher;
        private readonly ILogger logger;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="UipControlService" /> class
        /// </summary>
        /// <param name="dispatcher">The dispatcher for WPF threading</param>
        /// <param name="logger">The service logger</param>
        /// <exception cref="System.ArgumentNullException">
        /// If dispatcher or logger is null
        /// </exception>
        public UipControlService(System.Windows.Threading.Dispatcher dispatcher, ILogger logger)
        {
            // Both dependencies are checked once here, so the methods below use them without null
            // checks.
            if (dispatcher == null)
            {
                throw new ArgumentNullException("dispatcher");
            }

            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            this.dispatcher = dispatcher;
            this.logger = logger;
        }

        /// <summary>
        /// Get an instance of a UIP as a UIPViewModel given the assembly full path.
        /// </summary>
        /// <param name="assemblyFullPath">The assembly full path</param>
        /// <returns>A <see cref="Task"/> containing the Uip control instance result<see cref="GetUipControlInstanceResult"/></returns>
        public async Task<GetUipControlInstanceResult> GetUipControlInstanceAsync(string assemblyFullPath)
        {
            // Early returns set result before leaving; on the success path it is set inside the
            // dispatcher lambda, and the await below ensures that has happened before the final
            // return.
            GetUipControlInstanceResult result = null;
            try
            {
                // File.Exists returns false rather than throwing for null, empty or unreadable
                // paths, so all of those are reported as UipFileDoesNotExist.
                if (!File.Exists(assemblyFullPath))
                {
                    // Return an error, the UIP DLL does not exist in the specified location.
                    return result = new GetUipControlInstanceResult(null, null, new Status(UipErrorCodes.UipFileDoesNotExist, StatusType.Failed, false));
                }

                Type[] assemblyTypes;
                Type uipControlType = null;
                try
                {
                    // GetTypes throws ReflectionTypeLoadException when any single type cannot be
                    // loaded, for example because a dependency is missing, even if the other types
                    // load fine.
                    assemblyTypes = Assembly.LoadFrom(assemblyFullPath).GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    // Only the first loader exception's message goes into the log text; the whole
                    // exception, with all of its loader exceptions, is attached as an extended
                    // property.
                    var firstLoaderException = ex.LoaderExceptions.FirstOrDefault();
                    if (firstLoaderException != null)
                    {
                        var logEntry = new UipControlServiceLogEntry(
                            "UIP load exception occurred [assemblyFullPath: " + assemblyFullPath + "]. Exeption: " + firstLoaderException.Message,
                            System.Diagnostics.TraceEventType.Error);
                        logEntry.ExtendedProperties.Add("Exception", ex);

                        this.logger.Log(logEntry);
                    }
                    else
                    {
                        var logEntry = new UipControlServiceLogEntry(
                        "An exception occurred while loading the UIP assembly! assemblyFullPath: " + assemblyFullPath,
                        System.Diagnostics.TraceEventType.Error);
                        logEntry.ExtendedProperties.Add("Exception", ex);

                        this.logger.Log(logEntry);
                    }

                    // Type-loading failures get their own code, separate from
                    // FailedToLoadUipFileAssembly, so callers can tell a broken dependency from an
                    // unreadable file.
                    result = new GetUipControlInstanceResult(null, null, new Status(UipErrorCodes.UipReflectionError, StatusType.Failed, false));
                    return result;
                }
                catch (Exception ex)
                {
                    // Any other load failure, such as a file that is not a valid .NET assembly
                    // (BadImageFormatException), is reported as FailedToLoadUipFileAssembly.
                    var logEntry = new UipControlServiceLogEntry(
                   "An exception occurred while loading the UIP assembly! assemblyFullPath: " + assemblyFullPath,
                   System.Diagnostics.TraceEventType.Error);
                    logEntry.ExtendedProperties.Add("Exception", ex);

                    this.logger.Log(logEntry);

                    result = new GetUipControlInstanceResult(null, null, new Status(UipErrorCodes.FailedToLoadUipFileAssembly, StatusType.Failed, false));
                    return result;
                }

                // The search completes synchronously, so it runs on the calling thread, and its
                // fallback path may construct candidate types there; an exception it throws lands
                // in the outer catch.
                uipControlType = await this.LoadAssemblyAttributesAsync(assemblyTypes);

                // An assembly that loads but has no marked entry type is reported as
                // UipControlIsNotValid.
                if (uipControlType == null)
                {
                    result = new GetUipControlInstanceResult(null, null, new Status(UipErrorCodes.UipControlIsNotValid, StatusType.Failed, false));
                    return result;
                }

                // Creation is marshalled onto the dispatcher thread; awaiting the operation makes
                // this method resume only after result has been assigned.
                await this.dispatcher.InvokeAsync(() =>
                {
                    // Needs a public parameterless constructor; any exception it throws comes back
                    // through the awaited InvokeAsync and is handled by the outer catch as
                    // FailedToLoadUipFileAssembly.
                    object uiControl = Activator.CreateInstance(uipControlType);
                    FrameworkElement element = null;
                    // A WPF control is used as is; a Windows Forms control needs a
                    // WindowsFormsHost to sit in the WPF tree. Any other type leaves element null
                    // while the status is still Success.
                    if (uiControl is WpfUserControl)
                    {
                        element = uiControl as WpfUserControl;
                    }
                    else if (uiControl is WindowsFormsUserControl)
                    {
                        WindowsFormsHost host = new WindowsFormsHost
                        {
                            Child = uiControl as WindowsFormsUserControl
                        };

                        element = host;
                    }

                    // The same instance is returned twice: as the visual element (directly or
                    // through its host) and, by a soft cast, as IDtmUiFunction, which is null if
                    // the control does not implement it.
                    result = new GetUipControlInstanceResult(element, uiControl as IDtmUiFunction, new Status(UipErrorCodes.Success, StatusType.Success, true));
                });
            }
            catch (Exception exception)
            {
                // Reached by exceptions from the existence check, the attribute search or the
                // dispatcher invoke; all of them map to FailedToLoadUipFileAssembly.
                var logEntry = new UipControlServiceLogEntry(
                    "An exception occurred while getting the UipControl! assemblyFullPath: " + assemblyFullPath,
                    System.Diagnostics.TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exception);

                logger.Log(logEntry);
                result = new GetUipControlInstanceResult(null, null, new Status(UipErrorCodes.FailedToLoadUipFileAssembly, StatusType.Failed, false));
            }

            return result;
        }

        /// <summary>
        /// Walks the types in order and returns the first acceptable one as an already completed
        /// task; nothing here awaits. The caller reads a null result as UipControlIsNotValid.
        /// </summary>
        private Task<Type> LoadAssemblyAttributesAsync(Type[] assemblyTypes)
        {
            UipRendererLogEntry logEntry = null;
            // Collects the steps of the name-based fallback and is written once, either with a
            // successful cast or in the final Not Loaded entry.
            var attributeSearchLog = new StringBuilder();

            foreach (var type in assemblyTypes)
            {
                foreach (var attr in type.GetCustomAttributes())
                {
                    // An exact type match needs no further check, because the attribute is the
                    // very type this code references from Fdi.Dtm.Ui.
                    if (attr is UIPActivationClassAttribute)
                    {
                        logEntry = new UipRendererLogEntry("Successfully loaded the IDtmUiFunction...", System.Diagnostics.TraceEventType.Information);
                        this.logger.Log(logEntry);

                        return Task.FromResult(type);
                    }
                    else
                    {
                        // Catches a look-alike attribute whose type differs from the referenced
                        // one, such as one from a separately loaded copy of the contract assembly.
                        // Contains also matches longer names such as
                        // MyUIPActivationClassAttribute. Such types are proved by creating an
                        // instance and casting it.
                        if (attr.GetType().Name.Contains("UIPActivationClassAttribute"))
                        {
                            attributeSearchLog.AppendLine("Found attribute that looks like UIPActivationClassAttribute");
                            // This call is outside the try, so a missing parameterless constructor
                            // or a throwing constructor escapes to GetUipControlInstanceAsync's
                            // outer catch.
                            object uipInstance = Activator.CreateInstance(type);
                            attributeSearchLog.AppendLine("Created Instance of type successfully");

                            try
                            {
                                // A hard cast makes a mismatch throw InvalidCastException, which
                                // the catch turns into diagnostic lines.
                                IDtmUiFunction uipInterface = (IDtmUiFunction)uipInstance;
                                attributeSearchLog.AppendLine("UIP is a valid IDtmUiFunction control");

                                logEntry = new UipRendererLogEntry(
                                    string.Format("{0}", attributeSearchLog),
                                    System.Diagnostics.TraceEventType.Information);
                                this.logger.Log(logEntry);

                                return Task.FromResult(type);
                            }
                            catch (Exception ex)
                            {
                                attributeSearchLog.AppendLine(string.Format("Caught Exception casting to IDtmUiFunction - Type was [{0}]", uipInstance.GetType()));
                                attributeSearchLog.AppendLine("Exception - " + ex.Message);

                                // Logging the assembly-qualified names shows when the type
                                // implements an interface with the right name from a different
                                // assembly, which would account for the failed cast.
                                foreach (var inter in uipInstance.GetType().GetInterfaces())
                                {
                                    if (inter.Name.Contains("IDtmUiFunction"))
                                    {
                                        attributeSearchLog.AppendLine("Type implements " + inter.FullName + ", " + inter.AssemblyQualifiedName);
                                    }
                                }

                                // Moves on to the next attribute of the same type, not to the next
                                // type.
                                continue;
                            }
                        }
                    }
                }
            }

            // Reached when no type qualifies, including when the type array is empty.
            attributeSearchLog.AppendLine("Not Loaded");
            logEntry = new UipRendererLogEntry(string.Format("{0}", attributeSearchLog), System.Diagnostics.TraceEventType.Error);
            this.logger.Log(logEntry);

            return Task.FromResult<Type>(null);
        }
    }
}
