/*
 * Presents a grid element as a UID layout whose content, an IUidGridContent, is served by the
 * ContentUidLayout base. The constructor converts the grid's bookmark, label, help, validity and
 * visibility once through the result converter and keeps the results as objects. The getters
 * unpack them as typed SingleResult values, so the grid is not read again after construction.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Interfaces;

namespace Velledex.CCS.Client.Implementation
{
    /// <summary>
    /// A "Grid" element of a UID: its label, help, validity and visibility, and its content (the
    /// vectors) served as the chart's is.
    /// </summary>
    public class GridUid : ContentUidLayout<IUidGridContent>, IUidGrid
    {
        /// <summary>
        /// This feeds the override of the base class's GetBookmark, so the layout reports the
        /// grid's own bookmark.
        /// </summary>
        private readonly object bookmark;
        private readonly object label;
        private readonly object help;
        private readonly object validity;
        private readonly object visibility;

        /// <summary>
        /// The base constructor receives the same grid and factories, so its content handling is
        /// set up before these attributes are converted.
        /// </summary>
        public GridUid(GridT grid, IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager,
            IModelContext modelContext, IBaseTFactory baseTFactory, ILogger logger, IUidResultConverter resultConverter,
            IUidContentPublishMediatorProvider publishMediatorProvider, SystemId systemId)
            : base(grid, activityManager, subscriptionActivityManager, modelContext, baseTFactory, logger, resultConverter, publishMediatorProvider, systemId)
        {
            // ConvertFromFunc gets the getter as a delegate together with the context and system
            // id; the converted outcome is stored, not the raw value.
            bookmark = GetResultConverter().ConvertFromFunc(grid.GetBookmark, modelContext, systemId);
            label = GetResultConverter().ConvertFromFunc(grid.GetLabel, modelContext, systemId);
            help = GetResultConverter().ConvertFromFunc(grid.GetHelp, modelContext, systemId);
            validity = GetResultConverter().ConvertFromFunc(grid.GetValidity, modelContext, systemId);
            visibility = GetResultConverter().ConvertFromFunc(grid.GetVisibility, modelContext, systemId);
        }

        /// <inheritdoc />
        public override SingleResult<string> GetBookmark() => GetResultConverter().ConvertToSingleResult<string>(bookmark);

        /// <inheritdoc />
        public SingleResult<string> GetLabel() => GetResultConverter().ConvertToSingleResult<string>(label);

        /// <inheritdoc />
        public SingleResult<string> GetHelp() => GetResultConverter().ConvertToSingleResult<string>(help);

        /// <inheritdoc />
        public SingleResult<bool> GetValidity() => GetResultConverter().ConvertToSingleResult<bool>(validity);

        /// <inheritdoc />
        public SingleResult<bool> GetVisibility() => GetResultConverter().ConvertToSingleResult<bool>(visibility);
    }
}
