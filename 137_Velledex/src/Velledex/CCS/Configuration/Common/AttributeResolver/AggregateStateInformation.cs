namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    using Velledex.CCS.Configuration.Interfaces.Results;
    using Velledex.CCS.Configuration.Interfaces.Specifiers;
    using Velledex.CCS.Fdi.Core;

    /// <summary>
    /// Contains information of aggregated states.
    /// </summary>
    public class AggregateStateInformation
    {
        /// <summary>
        /// Whether a separator is needed depends on this flag rather than on whether the collected
        /// text is empty, so a first value of "" followed by "B" gives " B".
        /// </summary>
        private bool firstTimeAppending;

        /// <summary>
        /// Gets or sets TermState
        /// </summary>
        public ActionKind TermState { get; set; }

        /// <summary>
        /// Gets or sets AttributeResult.
        /// </summary>
        public AttributeResult AttributeResult { get; set; }

        /// <summary>
        /// Gets or sets PrefixFound.
        /// </summary>
        public bool PrefixFound { get; set; }

        /// <summary>
        /// Gets or sets SuffixFound.
        /// </summary>
        public bool SuffixFound { get; set; }

        /// <summary>
        /// Gets or sets PrefixIsFromFileCollectionOrReferenceArray.
        /// </summary>
        public bool PrefixIsFromFileCollectionOrReferenceArray { get; set; }

        /// <summary>
        /// Gets or sets PrefixIsFromCollectionAsMenu.
        /// </summary>
        public bool PrefixIsFromCollectionAsMenu { get; set; }

        /// <summary>
        /// Gets or sets OnFinalTerm.
        /// </summary>
        public bool OnFinalTerm { get; set; }

        /// <summary>
        /// Gets or sets IsComplexVariableReference.
        /// </summary>
        public bool IsComplexVariableReference { get; set; }

        /// <summary>
        /// Gets or sets IsFileCollectionOrReferenceArrayTerm.
        /// </summary>
        public bool IsFileCollectionOrReferenceArrayTerm { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public AggregateStateInformation(AttributeNameEnum attributeNameEnum)
        {
            this.TermState = ActionKind.Start;
            // Collection starts from a new status and empty text, tagged with the attribute name.
            this.AttributeResult = new AttributeResult(new ConfigurationStatus(), string.Empty, attributeNameEnum);
            this.PrefixFound = false;
            this.PrefixIsFromFileCollectionOrReferenceArray = false;
            this.PrefixIsFromCollectionAsMenu = false;
            this.OnFinalTerm = false;
            this.IsComplexVariableReference = false;
            this.firstTimeAppending = true;
            this.SuffixFound = false;
        }

        private void AppendString(AttributeResult attributeResult, bool isFromFileCollectionOrReferenceArray, bool isFromCollectionAsMenu)
        {
            // A failed result replaces everything collected so far, status included, and ends the
            // call before any prefix or suffix flag is set.
            if (!attributeResult.Status.IsSuccessful)
            {
                this.AttributeResult = attributeResult;
                return;
            }

            string joinedString;
            if (this.firstTimeAppending)
            {
                // The first successful value is taken as it is, without a leading separator.
                joinedString = attributeResult.Value != null ? attributeResult.Value.ToString() : string.Empty;
                this.firstTimeAppending = false;
            }
            else
            {
                string currentValue = null;
                if (this.AttributeResult.Value != null)
                {
                    currentValue = this.AttributeResult.Value.ToString();
                }

                string sep = " ";
                string toAppend = null;
                if (attributeResult.Value != null)
                {
                    toAppend = attributeResult.Value.ToString();
                }

                // Values "A" then "B" give "A B". A null on either side joins as empty text, so
                // "A" then null gives "A ".
                joinedString = currentValue + sep + toAppend;
            }

            // The status and attribute name carried forward are those already held, so after a
            // failure later successful values are joined onto the failed result and keep its
            // failed status.
            this.AttributeResult = new AttributeResult(this.AttributeResult.Status, joinedString, this.AttributeResult.AttributeName);

            // Only the term kind decides which flag is set, and only a successful value reaches
            // this point. A value read during a Read term counts as the prefix and records where
            // it came from.
            if (this.TermState == ActionKind.Read)
            {
                this.PrefixFound = true;
                this.PrefixIsFromFileCollectionOrReferenceArray = isFromFileCollectionOrReferenceArray;
                this.PrefixIsFromCollectionAsMenu = isFromCollectionAsMenu;
                return;
            }

            if (this.TermState == ActionKind.Execute)
            {
                this.SuffixFound = true;
                return;
            }

            if (this.TermState == ActionKind.Reset)
            {
                this.SuffixFound = true;
                return;
            }

            if (this.IsComplexVariableReference)
            {
                // A term kind of 0 counts as a suffix only for complex variable references.
                // Otherwise it sets no flag.
                if (this.TermState == 0)
                {
                    this.SuffixFound = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Appends string from attribute result.
        /// </summary>
        /// <param name="attributeResult"> attributeResult.</param>
        public void AppendString(AttributeResult attributeResult)
        {
            // A plain append records its prefix as coming from neither a file collection, a
            // reference array nor a menu.
            this.AppendString(attributeResult, false, false);
        }

        /// <summary>
        /// Appends string from attribute result from as file collection or reference array.
        /// </summary>
        /// <param name="attributeResult"> attributeResult.</param>
        public void AppendStringFromFileCollectionOrReferenceArray(AttributeResult attributeResult)
        {
            this.AppendString(attributeResult, true, false);
        }

        /// <summary>
        /// Appends string from attribute result as collection or record as menu.
        /// </summary>
        /// <param name="attributeResult"> attributeResult.</param>
        public void AppendStringFromCollectionOrRecordAsMenu(AttributeResult attributeResult)
        {
            this.AppendString(attributeResult, false, true);
        }
    }
}
