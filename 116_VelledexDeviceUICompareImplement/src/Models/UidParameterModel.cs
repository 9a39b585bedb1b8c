/*
 * Wraps a device UID node as a parameter model. Its identity is the ReferenceIdentifier attribute,
 * and its Class attribute flags say whether it is diagnostic or dynamic. Both attributes are read
 * through the node's GetAttribute. The Class value is fetched lazily and kept, while the reference
 * id is re-read on every GetReferenceId call and stored only when that read succeeds. Initialize
 * primes the reference id, which GetHashCode and the equality operators rely on.
 */
using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceUI.Compare.Common.Models;
using Velledex.DeviceUI.Compare.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.DeviceUI.Compare.Implementation.Models
{
    public class UidParameterModel : UidModelBaseWrapper, IUidParameterModel
    {
        #region Private Fields
        /// <summary>
        /// Last successfully read reference id. A later failed read leaves the earlier value in
        /// place, and it stays null if no read has ever succeeded.
        /// </summary>
        private AttributeValue referenceId;
        /// <summary>
        /// Stays null until a Class read succeeds, so a failing read is retried on each IsClass
        /// call.
        /// </summary>
        private AttributeValue classValue;
        #endregion Private Fields

        #region Constructors
        public UidParameterModel(IUidBase uid, ILogger logger) : base(uid, logger)
        {
        }
        #endregion Constructors

        /// <summary>
        /// Returns if the parameter class is Diagnostic or not
        /// </summary>
        /// <returns></returns>
        public bool IsClassDiagnostic()
        {
            if (classValue == null)
                classValue = ClassValue;

            // classValue is cached after the first read. If the Class attribute read fails,
            // classValue stays null and the method returns false.
            return (classValue != null && ((ClassEnum)classValue.Value & ClassEnum.Diagnostic) != 0);
        }

        /// <summary>
        /// Returns if the parameter class is Dynamic or not
        /// </summary>
        /// <returns></returns>
        public bool IsClassDynamic()
        {
            if (classValue == null)
                classValue = ClassValue;

            // Class is treated as a bit set: a value carrying both the Diagnostic and Dynamic bits
            // makes both IsClass methods return true.
            return (classValue != null && ((ClassEnum)classValue.Value & ClassEnum.Dynamic) != 0);
        }

        #region Private Methods
        private AttributeValue ClassValue
        {
            get
            {
                // Uid must be an IBaseNode, or this cast throws InvalidCastException.
                SingleResult<AttributeValue> classAttribute = ((IBaseNode)Uid).GetAttribute("Class");

                return ((classAttribute.Status.IsSuccessful)? classAttribute.Data: null);
            }
        }
        #endregion Private Methods

        #region Public Methods
        public AttributeValue GetReferenceId()
        {
            SingleResult<AttributeValue> referenceIdAttribute = ((IBaseNode)Uid).GetAttribute("ReferenceIdentifier");

            // On a failed read the previous value is kept, so this returns the last good id, or
            // null if none was ever read.
            if (referenceIdAttribute.Status.IsSuccessful)
                this.referenceId = referenceIdAttribute.Data;

            return referenceId;
        }

        public override void Initialize()
        {
            GetReferenceId();
        }
        #endregion Public Methods

        #region Object Override
        public bool Equals(UidParameterModel uidModelBaseWrapper)
        {
            return (this == uidModelBaseWrapper);
        }

        public override bool Equals(object other)
        {
            // An object of any other type becomes null through the as cast, so the comparison
            // yields false.
            return Equals(other as UidParameterModel);
        }

        public override int GetHashCode()
        {
            // Fills the id lazily when Initialize has not run or an earlier read failed.
            if (referenceId == null)
                GetReferenceId();

            if (referenceId == null)
                return base.GetHashCode();

            return referenceId.GetHashCode();
        }
        #endregion Object Override

        #region Operator Overloads
        public static bool operator ==(UidParameterModel uidModel1, UidParameterModel uidModel2)
        {
            if (ReferenceEquals(uidModel1, uidModel2))
                return true;

            if (ReferenceEquals(uidModel1, null))
                return false;

            if (ReferenceEquals(uidModel2, null))
                return false;

            AttributeValue referenceId1 = uidModel1.GetReferenceId();
            AttributeValue referenceId2 = uidModel2.GetReferenceId();

            // Two distinct models that both lack a reference id compare unequal, although each
            // still equals itself through the ReferenceEquals check above.
            return ((ReferenceEquals(referenceId1, null) || ReferenceEquals(referenceId2, null))? false: referenceId1.Value.Equals(referenceId2.Value));
        }

        public static bool operator !=(UidParameterModel uidModel1, UidParameterModel uidModel2)
        {
            return !(uidModel1 == uidModel2);
        }
        #endregion Operator Overloads
    }
}
