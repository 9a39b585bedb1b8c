using Velledex.CCS.Common.Status;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    /// <summary>
    /// Container class to hold a value, its name and status
    /// </summary>
    public class AttributeContainer
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AttributeContainer"/> class.
        /// </summary>
        /// <param name="name">Name of the container</param>
        /// <param name="status">The status of the message</param>
        /// <param name="value">Value of the container</param>
        public AttributeContainer(string name, Status status, object value)
        {
            // Value and status are stored as given with no null check, so either may be null and
            // callers must allow for that.
            this.Value = value;
            _name = name;
            Status = status;
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Sets the current value of the container with the value provided
        /// </summary>
        /// <param name="value">Value to set the container</param>
        /// <param name="status">Status of the value</param>
        public void UpdateValue(object value, Status status)
        {
            // Status is assigned before value so that both always change together in one call; no
            // change notification is raised, so a bound view will not refresh on its own.
            this.Status = status;
            this.Value = value;
        }

        #endregion Public Methods

        #region Public Properties

        /// <summary>
        /// Gets the current value object of the container
        /// </summary>
        public object Value { get; private set; }

        /// <summary>
        /// Gets the name of the container
        /// </summary>
        public string Name
        {
            // The name is fixed at construction and cannot be changed through this container.
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// Gets the current status of the value
        /// </summary>
        public Status Status { get; private set; }

        #endregion Public Properties

        #region Private Fields

        /// <summary>
        /// Name of the container
        /// </summary>
        private readonly string _name;


        #endregion Private Fields
    }
}
