namespace Velledex.DeviceUI.Compare.Interfaces
{
    /// <summary>
    /// Class CollectionBuilderSpecifier.
    /// </summary>
    public class CollectionBuilderSpecifier
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CollectionBuilderSpecifier" /> class.
        /// </summary>
        /// <param name="compareFromSpecifierInfo">The compare from specifier information.</param>
        /// <param name="compareToSpecifierInfo">The compare to specifier information.</param>
        /// <exception cref="System.ArgumentNullException">
        /// </exception>
        public CollectionBuilderSpecifier(UidContentInfo compareFromSpecifierInfo, ViewModelInfo compareToSpecifierInfo)
        {
            // Checked before any property is assigned, so a failed construction never leaves a
            // half-filled specifier. The message carries the parameter name, not a value.
            if (compareFromSpecifierInfo == null)
            {
                throw new System.ArgumentNullException("compareFromSpecifierInfo");
            }

            // The "to" side is a ViewModelInfo, which also carries a node view and a parameter
            // model provider. Those members, and its own UidContentInfo, are not checked here.
            if (compareToSpecifierInfo == null)
            {
                throw new System.ArgumentNullException("compareToSpecifierInfo");
            }

            // Both sides are set only here and have private setters, so after construction they
            // are never null and never change.
            this.CompareFromSpecifierInfo = compareFromSpecifierInfo;
            this.CompareToSpecifierInfo = compareToSpecifierInfo;
        }

        /// <summary>
        /// Gets the compare from specifier information.
        /// </summary>
        /// <value>The compare from specifier information.</value>
        public UidContentInfo CompareFromSpecifierInfo { get; private set; }

        /// <summary>
        /// Gets the compare to specifier information.
        /// </summary>
        /// <value>The compare to specifier information.</value>
        public ViewModelInfo CompareToSpecifierInfo { get; private set; }
    }
}
