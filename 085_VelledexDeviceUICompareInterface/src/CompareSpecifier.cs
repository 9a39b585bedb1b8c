namespace Velledex.DeviceUI.Compare.Interfaces
{
    using System;

    /// <summary>
    /// CompareSpecifier object
    /// </summary>
    public class CompareSpecifier
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CompareSpecifier" /> class.
        /// </summary>
        /// <param name="leftContentInfo">Content info, Info about left Content</param>
        /// <param name="rightContentInfo">The right content information.</param>
        /// <exception cref="System.ArgumentNullException">
        /// </exception>
        public CompareSpecifier(UidCompareContentInfo leftContentInfo, ViewCompareContentInfo rightContentInfo)
        {
            // Both sides are required. The left side is UID content and the right side is view
            // content, so the two slots are not interchangeable.
            if (leftContentInfo == null)
            {
                throw new ArgumentNullException(nameof(leftContentInfo));
            }

            // UidCompareContentInfo also rejects null content in its own constructor. A
            // ViewCompareContentInfo gets no deeper check here.
            if (rightContentInfo == null)
            {
                throw new ArgumentNullException(nameof(rightContentInfo));
            }

            // Setters are private, so both sides are fixed and non-null for the life of the
            // specifier.
            this.LeftContentInfo = leftContentInfo;
            this.RightContentInfo = rightContentInfo;
        }

        /// <summary>
        /// Gets Left UidContentInfo such as data required for example in left expandable list
        /// </summary>
        /// <value>
        /// The left content information.
        /// </value>
        public UidCompareContentInfo LeftContentInfo { get; private set; }

        /// <summary>
        /// Gets Right ViewCompareContentInfo such as data required for example in right expandable list
        /// </summary>
        /// <value>
        /// The right content information.
        /// </value>
        public ViewCompareContentInfo RightContentInfo { get; private set; }
    }
}
