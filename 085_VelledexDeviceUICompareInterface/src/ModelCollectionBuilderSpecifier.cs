namespace Velledex.DeviceUI.Compare.Interfaces
{
    using System;
    using Velledex.CCS.Client.Interfaces;

    /// <summary>
    /// Class ModelCollectionBuilderSpecifier.
    /// </summary>
    public class ModelCollectionBuilderSpecifier : CollectionBuilderSpecifier
    {
        /// <summary>
        /// The model to compare against the view node.
        /// </summary>
        private readonly IUidBase compareFromModel;

        /// <summary>
        /// The view node to compare against the data object model.
        /// </summary>
        private readonly IView compareToViewNode;

        /// <summary>
        /// Initializes a new instance of the <see cref="ModelCollectionBuilderSpecifier" /> class.
        /// </summary>
        /// <param name="compareFromModel">The compare from model.</param>
        /// <param name="compareToViewNode">The compare to view node.</param>
        /// <param name="compareFromSpecifierInfo">The compare from specifier information.</param>
        /// <param name="compareToSpecifierInfo">The compare to specifier information.</param>
        /// <exception cref="System.ArgumentNullException">
        /// </exception>
        public ModelCollectionBuilderSpecifier(IUidBase compareFromModel, IView compareToViewNode, UidContentInfo compareFromSpecifierInfo, ViewModelInfo compareToSpecifierInfo)
            : base(compareFromSpecifierInfo, compareToSpecifierInfo)
        {
            // The base constructor runs first, so null specifier infos are rejected before the
            // model and view node are checked.
            if (compareFromModel == null)
            {
                throw new ArgumentNullException(nameof(compareFromModel));
            }

            // The view node here is a separate argument from compareToSpecifierInfo.NodeView.
            // Nothing makes the two the same object.
            if (compareToViewNode == null)
            {
                throw new ArgumentNullException(nameof(compareToViewNode));
            }

            // Both are readonly, so the model and view node are fixed and non-null once
            // construction succeeds.
            this.compareFromModel = compareFromModel;
            this.compareToViewNode = compareToViewNode;
        }

        /// <summary>
        /// Gets the model to compare against the view node.
        /// </summary>
        /// <value>The compare from model.</value>
        public IUidBase CompareFromModel => this.compareFromModel;

        /// <summary>
        /// Gets the view node to compare against the data object model.
        /// </summary>
        /// <value>The compare to view node.</value>
        public IView CompareToViewNode => this.compareToViewNode;
    }
}
