/*
 * Holds a block's characteristics as a plain mutable record: tag, DD member and item ids, DD
 * revision, profile and its revision, execution time and period, parameter count, next FB, view
 * index and two view counts. BlockInfoManager.CreateBlockInformationInstance passes an instance
 * into each new BlockInfo it adds to Blocks.
 */
namespace Velledex.CCS.Common.Data.BlockInfoManager
{
    /// <summary>
    /// Every property is a get/set pair over its own field, so callers may fill or change any value
    /// in any order after construction.
    /// </summary>
    public class CharacteristicsRecord
    {
        /// <summary>
        /// Starts as null until the constructor sets it, unlike the numeric fields, which start at
        /// zero.
        /// </summary>
        private string _tag;
        private uint _ddMemberId;
        private uint _ddItemId;
        private ushort _ddRevision;
        private ushort _profile;
        private ushort _profileRev;
        private uint _execTime;
        private uint _periodOfExec;
        private ushort _numOfParams;
        private ushort _nextFb;
        private ushort _viewIndex;
        private byte _numOfView3;
        private byte _numOfView4;

        public string Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        public uint DDMemberId
        {
            get { return _ddMemberId; }
            set { _ddMemberId = value; }
        }

        public uint DDItemId
        {
            get { return _ddItemId; }
            set { _ddItemId = value; }
        }

        public ushort DDRevision
        {
            get { return _ddRevision; }
            set { _ddRevision = value; }
        }

        public ushort Profile
        {
            get { return _profile; }
            set { _profile = value; }
        }

        public ushort ProfileRev
        {
            get { return _profileRev; }
            set { _profileRev = value; }
        }

        public uint ExecTime
        {
            get { return _execTime; }
            set { _execTime = value; }
        }

        public uint PeriodOfExec
        {
            get { return _periodOfExec; }
            set { _periodOfExec = value; }
        }

        public ushort NumOfParams
        {
            get { return _numOfParams; }
            set { _numOfParams = value; }
        }

        public ushort NextFB
        {
            get { return _nextFb; }
            set { _nextFb = value; }
        }

        public ushort ViewIndex
        {
            get { return _viewIndex; }
            set { _viewIndex = value; }
        }

        public byte NumOfView3
        {
            get { return _numOfView3; }
            set { _numOfView3 = value; }
        }

        public byte NumOfView4
        {
            get { return _numOfView4; }
            set { _numOfView4 = value; }
        }

        /// <summary>
        /// After construction Tag is the empty string and every numeric property is 0.
        /// </summary>
        public CharacteristicsRecord()
        {
            // ReSharper disable DoNotCallOverridableMethodsInConstructor
            Tag = "";
            // Each of these lines assigns a property from its own backing field, which still holds
            // zero, so the value stays 0.
            DDMemberId = _ddMemberId;
            DDItemId = _ddItemId;
            DDRevision = _ddRevision;
            Profile = _profile;
            ProfileRev = _profileRev;
            ExecTime = _execTime;
            PeriodOfExec = _periodOfExec;
            NumOfParams = _numOfParams;
            NextFB = _nextFb;
            ViewIndex = _viewIndex;
            NumOfView3 = _numOfView3;
            NumOfView4 = _numOfView4;
            // ReSharper restore DoNotCallOverridableMethodsInConstructor
        }
    }
}
