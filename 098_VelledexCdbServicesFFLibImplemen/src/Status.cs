/*
 * Models a result as a success flag, a category, an arbitrary data object and a list of nested
 * results, forming a tree. Equality and hashing both walk that tree recursively, so two statuses
 * are equal only when their whole nested structure matches.
 */
using System.Collections.Generic;
using System.Linq;

namespace Velledex.CdbServices.FfLib.Implementation
{
    public enum StatusType
    {
        InformationModel,
        Client,
        Configuration,
        Communication,
        External,
        Common,
        EddWrapper,
        Unknown
    }

    public class Status
    {
        public Status(){}

        public Status(object data, StatusType type, bool isSuccessful)
        {
            StatusData = data;
            StatusType = type;
            IsSuccessful = isSuccessful;
        }

        /// <summary>
        /// A null innerStatus is skipped, which leaves the inner list empty instead of holding a
        /// null entry.
        /// </summary>
        public Status(object data, StatusType type, Status innerStatus, bool isSuccessful)
        {
            if(innerStatus != null)
                _innerStatuses.Add(innerStatus);
            StatusData = data;
            StatusType = type;
            IsSuccessful = isSuccessful;
        }

        public Status(object data, StatusType type, IEnumerable<Status> innerStatuses, bool isSuccessful)
        {
            if(innerStatuses != null)
                _innerStatuses.AddRange(innerStatuses);
            StatusData = data;
            StatusType = type;
            IsSuccessful = isSuccessful;
        }

        /// <summary>
        /// Starts empty, so InnerStatuses is never null, even after the parameterless constructor.
        /// </summary>
        private List<Status> _innerStatuses = new List<Status>();

        public object StatusData { get; set; }

        public StatusType StatusType { get; set; }

        public IEnumerable<Status> InnerStatuses
        {
            get { return _innerStatuses; }
            // The setter copies the given sequence into a new list, so later changes to the
            // caller's collection do not show up here. A null value resets the list to empty.
            set 
            { 
                if (value == null)
                    _innerStatuses = new List<Status>();
                else
                    _innerStatuses = new List<Status>(value); 
            }
        }

        public bool IsSuccessful { get; set; }

        /// <summary>
        /// Inner statuses are compared pairwise and in order, so inner lists [A, B] and [B, A] are
        /// not equal. StatusData is compared with compare.StatusData.Equals, or else both must be
        /// null.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is Status)
            {
                var compare = (Status)obj;
                if (compare.InnerStatuses.Count() != InnerStatuses.Count())
                    return false;
                
                for (int i = 0; i < InnerStatuses.Count(); ++i)
                {
                    if (!InnerStatuses.ElementAt(i).Equals(compare.InnerStatuses.ElementAt(i)))
                        return false;
                }
                
                if (compare.StatusData == null)
                    return compare.IsSuccessful == IsSuccessful && compare.StatusType == StatusType && StatusData == null;
                else
                    return compare.IsSuccessful == IsSuccessful && compare.StatusType == StatusType && compare.StatusData.Equals(StatusData);
            }

            return false;
        }

        public override int GetHashCode()
        {
            // XOR over the inner hashes ignores order, which still agrees with the order-sensitive
            // Equals. Identical pairs cancel out: inner [A, A] contributes 0, the same as having
            // no inner statuses.
            if (StatusData == null)
                return InnerStatuses.Aggregate(0, (current, referenceIdentifierElement) => current ^ referenceIdentifierElement.GetHashCode()) ^ StatusType.GetHashCode() ^ IsSuccessful.GetHashCode();
            else
                return InnerStatuses.Aggregate(0, (current, referenceIdentifierElement) => current ^ referenceIdentifierElement.GetHashCode()) ^ StatusData.GetHashCode() ^ StatusType.GetHashCode() ^ IsSuccessful.GetHashCode();
        }
    }
}
