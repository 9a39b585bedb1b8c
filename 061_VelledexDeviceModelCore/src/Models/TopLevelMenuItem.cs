namespace Velledex.DeviceModel.Core.Models
{
    using Velledex.DeviceScreens.Interfaces;

    /// <summary>
    ///     This class contains all the information required to build the UI for a top level interface for an item in a left hand control menu.
    /// </summary>
    /// <seealso cref="ITopLevelMenuItem" />
    public abstract class TopLevelMenuItem: ITopLevelMenuItem
    {
        /// <summary>
        /// Every field is readonly and set only in the constructor, so derived menu items cannot
        /// change the name, label, help or path afterwards.
        /// </summary>
        private readonly DeviceMenu name;
        private readonly string label;
        private readonly string help;
        private readonly string browsePath;

        /// <summary>
        ///     Gets the name of this instance.
        /// </summary>
        public DeviceMenu Name
        {
            get
            {
                return this.name;
            }
        }

        /// <summary>
        ///     The label for this object in human readable form.
        /// </summary>
        public string Label
        {
            get
            {
                return this.label;
            }
        }

        /// <summary>
        ///     Contains help information for this element in human readable form.
        /// </summary>
        public string Help
        {
            get
            {
                return this.help;
            }
        }

        /// <summary>
        ///     When asked this object will return CCS navigation information
        ///     which is limited to the top level of the hierarchy.
        /// </summary>

        public string BrowsePath
        {
            get
            {
                return this.browsePath;
            }
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="TopLevelMenuItem" /> class.
        /// </summary>
        /// <param name="name">The name <see cref="DeviceMenu"/></param>
        /// <param name="label">The label.</param>
        /// <param name="help">The help text.</param>
        /// <param name="browsePath">The CCS navigation information for this object.</param>
        public TopLevelMenuItem(DeviceMenu name, string label,string browsePath, string help = "")
        {
            this.name = name;
            this.label = label;
            this.help = help;
            this.browsePath = browsePath;
        }
    }
}
