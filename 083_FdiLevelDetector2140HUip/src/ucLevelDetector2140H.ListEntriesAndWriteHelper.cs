namespace Fdi.LevelDetector2140HUip
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Shapes;
    using Fdi.DeviceAccess;
    using Fdi.Dtm.Ui;
    using MigraDocCore.DocumentObjectModel;
    using MigraDocCore.DocumentObjectModel.Shapes;
    using MigraDocCore.DocumentObjectModel.Tables;
    using MigraDocCore.Rendering;
    using PdfSharpCore.Fonts;
    using PdfSharpCore.Pdf;
    /// <summary>
    /// Interaktionslogik für ucLevelDetector2140H.xaml
    /// </summary>
    public partial class ucLevelDetector2140H : System.Windows.Controls.UserControl, IDtmUiFunction
    {
        static ucLevelDetector2140H()
        {
        }
    }

    #region Classes
    /// <summary>
    /// An entry in an attribute list
    /// </summary>
    public class AttributeListEntry
    {
        /// <summary>
        /// Gets the attribute.
        /// </summary>
        /// <value>
        /// The attribute.
        /// </value>
        public AttributeType Attribute { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance is selected.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is selected; otherwise, <c>false</c>.
        /// </value>
        public bool IsSelected { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AttributeListEntry"/> class.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <param name="isSelected">if set to <c>true</c> [is selected].</param>
        public AttributeListEntry(AttributeType attribute, bool isSelected)
        {
            // Both values are fixed here, and the private setters keep the entry unchanged
            // afterwards.
            this.Attribute = attribute;
            this.IsSelected = isSelected;
        }

        /// <summary>
        /// Provides a string representation of the attribute list entry.
        /// </summary>
        /// <returns>A string representation of the attribute list entry.</returns>
        public override string ToString()
        {
            // Enum.GetName returns null for a value not defined in AttributeType, such as an
            // integer cast to the enum. Such values show as "Undefined Enum" instead of an empty
            // entry.
            return Enum.GetName(typeof(AttributeType), Attribute) ?? "Undefined Enum";
        }
    }
    /// <summary>
    /// An entry in a parameter list
    /// </summary>
    public class ParameterListEntry
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the path.
        /// </summary>
        /// <value>
        /// The path.
        /// </value>
        public string Path { get; set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterListEntry"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="path">The path.</param>
        public ParameterListEntry(string name, string path)
        {
            this.Name = name;
            this.Path = path;
        }
    }
    /// <summary>
    /// Defines several write operations for invoking the write service. Besides this, it also specifies a callback
    /// for notifying the UIP's user interface when the write operations are finished.
    /// </summary>
    public class WriteHelper
    {
        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="WriteHelper"/> class.
        /// </summary>
        /// <param name="dispatcher">Caller's <see cref="System.Windows.Threading.Dispatcher"/>.</param>
        /// <param name="deviceAccess">The device access.</param>
        public WriteHelper(System.Windows.Threading.Dispatcher dispatcher, IDeviceAccess deviceAccess)
        {
            this._dispatcher = dispatcher;
            this._deviceAccess = deviceAccess;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Starts write operations asynchronous
        /// </summary>
        /// <param name="writeSpecifiers">
        /// The write specifiers defining the DMs to write.
        /// </param>
        /// <param name="writeResponseCallback">The write response callback.</param>
        /// <returns>An <see cref="IAsyncResult"/> object that can be used to cancel the operation.</returns>
        public IAsyncResult StartWrite(FdiList<WriteSpecifier> writeSpecifiers, Action<WriteResponse> writeResponseCallback)
        {
            IAsyncResult retVal = null;
            // The same specifier is used to take and to release the lock, so the release targets
            // exactly the node that was locked.
            NodeSpecifier lockNodeSpecifier = new NodeSpecifier(string.Empty, ucLevelDetector2140H.isDevOnline);
            // One response object is shared by every stage. Whichever path ends the chain posts it
            // to the callback once, with Exception set when a step failed.
            WriteResponse writeResponse = new WriteResponse();
            try
            {
                // The lock, the write and the lock release are chained so that each step starts
                // only from the completion callback of the one before. The write therefore runs
                // only once the lock has been granted.
                this._deviceAccess.AccessControl.BeginInitLock(
                    lockNodeSpecifier,
                    string.Empty,
                    (arInitLock) =>
                    {
                        try
                        {
                            _deviceAccess.AccessControl.EndInitLock(arInitLock);
                            try
                            {
                                retVal = _deviceAccess.DeviceModel.BeginWrite(
                                    writeSpecifiers,
                                    false,
                                    (arWrite) =>
                                    {
                                        try
                                        {
                                            // Results are stored before the lock is released, so a
                                            // failing release still delivers them alongside the
                                            // exception.
                                            writeResponse.WriteResults = _deviceAccess.DeviceModel.EndWrite(arWrite);
                                            try
                                            {
                                                _deviceAccess.AccessControl.BeginExitLock(
                                                    lockNodeSpecifier,
                                                    (arExitLock) =>
                                                    {
                                                        try
                                                        {
                                                            _deviceAccess.AccessControl.EndExitLock(arExitLock);
                                                        }
                                                        catch (Exception e)
                                                        {
                                                            // A failed lock release is reported through
                                                            // Exception, but the callback is still posted so the
                                                            // caller always hears back.
                                                            writeResponse.Exception = e;
                                                        } // of try-catch
                                                        // The callback is marshalled onto the dispatcher's
                                                        // thread, so UI elements can be touched inside it.
                                                        // The device-access completion thread must not touch
                                                        // them.
                                                        _dispatcher.BeginInvoke(new Action(() =>
                                                        {
                                                            writeResponseCallback.Invoke(writeResponse);
                                                        }));
                                                    },
                                                    "BeginExitLock");
                                            }
                                            catch (Exception e)
                                            {
                                                writeResponse.Exception = e;
                                                // BeginExitLock threw synchronously. The results
                                                // already stored are reported together with the
                                                // exception.
                                                _dispatcher.BeginInvoke(new Action(() => { writeResponseCallback.Invoke(writeResponse); }));
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            // If EndWrite throws, WriteResults stays null and only
                                            // the exception reaches the callback.
                                            writeResponse.Exception = e;
                                            _dispatcher.BeginInvoke(new Action(() =>
                                            {
                                                writeResponseCallback.Invoke(writeResponse);
                                            }));
                                        } // of try-catch
                                    },
                                    "BeginWrite");
                            }
                            catch (Exception e)
                            {
                                // BeginWrite failed synchronously while the lock was held. The
                                // failure is reported with WriteResults still null.
                                writeResponse.Exception = e;
                                _dispatcher.BeginInvoke(new Action(() => { writeResponseCallback.Invoke(writeResponse); }));
                            } // of try-catch
                        }
                        catch (Exception e)
                        {
                            // If the lock cannot be obtained, no write is started and WriteResults
                            // stays null.
                            writeResponse.Exception = e;
                            _dispatcher.BeginInvoke(new Action(() => { writeResponseCallback.Invoke(writeResponse); }));
                        } // of try-catch
                    },
                "BeginInitLock");
            }
            catch (Exception e)
            {
                // A synchronous failure of BeginInitLock is still reported asynchronously through
                // the dispatcher. The callback is never invoked inline on the caller's stack.
                writeResponse.Exception = e;
                _dispatcher.BeginInvoke(new Action(() => { writeResponseCallback.Invoke(writeResponse); }));
            } // of try-catch
            return retVal;
        }

        /// <summary>
        /// Cancels the write operation.
        /// </summary>
        /// <param name="writeCancelResult">A AsyncResult which should be taken from a former write operation.</param>
        public void CancelWrite(IAsyncResult writeCancelResult)
        {
            // Any exception from cancelling is swallowed, so this method never throws to the
            // caller.
            try
            {
                this._deviceAccess.DeviceModel.CancelWrite(writeCancelResult);
            }
            catch
            {
                // discard it
            } // of try-catch
        }

        #endregion

        #region Fields

        /// <summary>
        /// The dispatcher is captured at construction, so all callbacks run on the thread that owns
        /// it.
        /// </summary>
        private readonly System.Windows.Threading.Dispatcher _dispatcher;
        private readonly IDeviceAccess _deviceAccess;

        #endregion
    }
    /// <summary>
    /// Wraps the results of a write operation.
    /// </summary>
    public class WriteResponse : Response
    {
        /// <summary>
        /// The data type results of a write operation.
        /// </summary>
        /// <value>
        /// The write results.
        /// </value>
        public FdiList<WriteResult> WriteResults { get; set; }
    }

    /// <summary>
    /// None is the first member, value 0, and so is the value of an unassigned UipState field.
    /// </summary>
    public enum UipState
    {
        None,
        Active,
        DeActive,
    }
    #endregion
}
