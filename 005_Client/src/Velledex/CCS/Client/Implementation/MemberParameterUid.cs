using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Interfaces;

namespace Velledex.CCS.Client.Implementation
{
    /// <summary>
    /// A "MemberParameter" element of a UID (a member of a record shown as a chart source or on
    /// its own): the parameter with its member help and description; the legend falls back from
    /// the member description to the label, and from the member help to the help, as a
    /// waveform's legend does.
    /// </summary>
    public class MemberParameterUid : ParameterUid, IUidMemberParameter
    {
        private readonly IUidResultConverter converter;
        private readonly object label;
        private readonly object help;
        private readonly object memberHelp;
        private readonly object memberDescription;

        public MemberParameterUid(MemberParameterT memberParameterT, IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager,
            IModelContext modelContext, IActionFactory actionFactory, IUidResultConverter uidResultConverter, ILogger logger,
            IWriteAsOneParameterFactory writeAsOneParameterFactory, SystemId systemId)
            : base(memberParameterT, activityManager, subscriptionActivityManager, modelContext, actionFactory, uidResultConverter, logger, writeAsOneParameterFactory, systemId)
        {
            converter = uidResultConverter;
            label = converter.ConvertFromFunc(memberParameterT.GetLabel, modelContext, systemId);
            help = converter.ConvertFromFunc(memberParameterT.GetHelp, modelContext, systemId);
            memberHelp = converter.ConvertFromFunc(memberParameterT.GetMemberHelp, modelContext, systemId);
            memberDescription = converter.ConvertFromFunc(memberParameterT.GetMemberDescription, modelContext, systemId);
        }

        /// <inheritdoc />
        public SingleResult<string> GetMemberHelp() => converter.ConvertToSingleResult<string>(memberHelp);

        /// <inheritdoc />
        public SingleResult<string> GetMemberDescription() => converter.ConvertToSingleResult<string>(memberDescription);

        /// <inheritdoc />
        public SingleResult<string> GetLegendLabel() => Legend(GetMemberDescription(), label);

        /// <inheritdoc />
        public SingleResult<string> GetLegendHelp() => Legend(GetMemberHelp(), help);

        /// <inheritdoc />
        public SingleResult<object> GetValueForSource() => GetValue();

        private SingleResult<string> Legend(SingleResult<string> member, object fallback)
        {
            if (member.Status.IsSuccessful && !string.IsNullOrEmpty(member.Data))
            {
                return member;
            }
            var other = converter.ConvertToSingleResult<string>(fallback);
            return other.Status.IsSuccessful ? other : new SingleResult<string>(string.Empty);
        }
    }
}
