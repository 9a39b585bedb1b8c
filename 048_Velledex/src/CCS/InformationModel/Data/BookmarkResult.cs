/*
 * Pairs a Status with a bookmark string; the private bookmark field is exposed as BookmarkValue,
 * with no validation.
 */
namespace Velledex.CCS.InformationModel.Data
{
    using Common.Status;

    public class BookmarkResult
    {
        private Status status;
        private string bookmark;

        public Status Status
        {
            get { return status; }
            set { status = value; }
        }

        public string BookmarkValue
        {
            get { return bookmark; }
            set { bookmark = value; }
        }
    }
}
