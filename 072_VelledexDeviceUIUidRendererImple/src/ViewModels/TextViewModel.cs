using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels
{
    /// <summary>
    /// Represents a text IUidText item that is to be rendered
    /// </summary>
    public class TextViewModel : ItemViewModel, ITextViewModel, IEquatable<TextViewModel>
    {
        #region private / protected fields

        private string _text;

        #endregion 


        #region Contructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="uid">IUidText data source</param>
        /// <param name="logger">logger</param>
        public TextViewModel(IUidBase uid, ILogger logger)
            : base(logger)
        {
            if (uid is IUidText textUid)
            {
                // Active is set before reading the text so the state runs Active then Resolved. If
                // the read fails, Text stays null and the item still ends Resolved.
                this.State = ItemState.Active;

                var textResult = textUid.GetText();
                if (textResult.Status.IsSuccessful)
                {
                    this.Text = textResult.Data.ToString();
                }
            }
            else
            {
                // Any uid that is not IUidText is rejected, so the state never reaches Resolved
                // for it.
                throw new ArgumentException("uid not of type IUidText");
            }
            this.State = ItemState.Ready;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Text UID String value
        /// </summary>
        public string Text
        {
            get { return _text; }
            // The screen is notified only when the value actually changes.
            set { RaiseAndSetIfChanged(nameof(Text), ref _text, value); }
        }

        #endregion

        #region Equality
        /// <summary>
        /// Determines whether the specified <see cref="TextViewModel"/> is equal
        /// to the current <see cref="TextViewModel"/>.
        /// <param name="textViewModel"></param>
        /// </summary>
        public bool Equals(TextViewModel textViewModel) => this == textViewModel;

        /// <summary>
        /// Determines whether the specified <see cref="object"/> is equal
        /// to the current <see cref="TextViewModel"/>
        /// </summary>
        public override bool Equals(object other) => Equals(other as TextViewModel);

        /// <summary>
        /// Hash code for the <see cref="TextViewModel"/>
        /// </summary>
        public override int GetHashCode()
        {
            // Hash depends only on Text so equal items hash alike; a null Text hashes to 0.
            // Changing Text after the item is placed in a hashed collection leaves it under the
            // wrong bucket.
            var hashCode = 0;
            if (Text != null)
            {
                hashCode ^= Text.GetHashCode();
            }
            return hashCode;
        }

        /// <summary>
        /// Determines whether two specified <see cref="TextViewModel"/>
        /// objects are equal.
        /// <param name="textViewModel1"></param>
        /// <param name="textViewModel2"></param>
        /// </summary>
        public static bool operator == (TextViewModel textViewModel1, TextViewModel textViewModel2)
        {
            // ReferenceEquals is used instead of == because == here would call this operator again
            // and recurse.
            if (ReferenceEquals(textViewModel1, null))
            {
                return ReferenceEquals(textViewModel2, null);
            }

            // Same instance short-circuits before any text comparison; reached only when the first
            // operand is non-null.
            if (ReferenceEquals(textViewModel1, textViewModel2)) return true;

            if (ReferenceEquals(textViewModel2, null)) return false;

            // string.Equals is ordinal and treats two null texts as equal, so two items whose text
            // read failed compare equal to each other.
            return string.Equals(textViewModel1.Text, textViewModel2.Text);
        }

        /// <summary>
        /// Determines whether two specified <see cref="TextViewModel"/>
        /// objects are not equal.
        /// <param name="textViewModel1"></param>
        /// <param name="textViewModel2"></param>
        /// </summary>
        public static bool operator != (TextViewModel textViewModel1, TextViewModel textViewModel2) =>
            !(textViewModel1 == textViewModel2);
        #endregion
    }
}
