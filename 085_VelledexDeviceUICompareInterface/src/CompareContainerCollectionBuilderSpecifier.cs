namespace Velledex.DeviceUI.Compare.Interfaces
{
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    /// <summary>
    /// CompareContainerCollectionBuilderSpecifier object
    /// </summary>
    public class CompareContainerCollectionBuilderSpecifier
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CompareContainerCollectionBuilderSpecifier" /> class.
        /// </summary>
        /// <param name="leftSpecifierInfo">The left contents.</param>
        /// <param name="rightSpecifierInfo">The right contents.</param>
        public CompareContainerCollectionBuilderSpecifier(UidContentInfo leftSpecifierInfo, UidContentInfo rightSpecifierInfo)
        {
            // Neither side is checked, so either may be null. ParameterChangeNotification has a
            // private setter and is not assigned here, so it stays at its default of null.
            this.LeftSpecifierInfo = leftSpecifierInfo;
            this.RightSpecifierInfo = rightSpecifierInfo;
        }

        /// <summary>
        /// Gets the left view nodes.
        /// </summary>
        /// <value>The left view nodes.</value>
        public UidContentInfo LeftSpecifierInfo { get; private set; }

        /// <summary>
        /// Gets the right view nodes.
        /// </summary>
        /// <value>The right view nodes.</value>
        public UidContentInfo RightSpecifierInfo { get; private set; }

        /// <summary>
        /// Gets the parameter change notification.
        /// </summary>
        /// <value>The parameter change notification.</value>
        public IParameterChangeNotification ParameterChangeNotification { get; private set; }
    }
}
