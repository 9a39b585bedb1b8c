/*
 * Snapshots a grid element's attributes for the client's grid content interface. The constructor
 * calls each grid getter once through the result converter and stores the converted outcome as an
 * object. The public getters later turn those stored objects back into typed SingleResult or
 * ResultList values through the same converter. Reads therefore never touch the grid again, and
 * the values reflect the moment of construction.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;

namespace Velledex.CCS.Client.Implementation
{
    /// <summary>
    /// The content of a "Grid" element: its values and its vectors, converted once.
    /// </summary>
    public class GridContent : UidContentBase, IUidGridContent
    {
        /// <summary>
        /// The fields are typed object because each holds whatever ConvertFromFunc returned, which
        /// the typed getters unpack.
        /// </summary>
        private readonly object label;
        private readonly object help;
        private readonly object handling;
        private readonly object orientation;
        private readonly object vectors;
        private readonly object height;
        private readonly object width;
        private readonly object validity;
        private readonly object visibility;

        /// <summary>
        /// GetResultConverter comes from UidContentBase; the base constructor runs first, so the
        /// converter is available before these conversions run.
        /// </summary>
        public GridContent(GridT grid, IUidResultConverter resultConverter, IModelContext modelContext, SystemId systemId)
            : base(grid, resultConverter, modelContext)
        {
            label = GetResultConverter().ConvertFromFunc(grid.GetLabel, modelContext, systemId);
            help = GetResultConverter().ConvertFromFunc(grid.GetHelp, modelContext, systemId);
            handling = GetResultConverter().ConvertFromFunc(grid.GetHandling, modelContext, systemId);
            orientation = GetResultConverter().ConvertFromFunc(grid.GetOrientation, modelContext, systemId);
            // The vector list is stored in the same converted form and unpacked as IUidVector
            // entries by GetVectorList.
            vectors = GetResultConverter().ConvertFromFunc(grid.GetVectorList, modelContext, systemId);
            height = GetResultConverter().ConvertFromFunc(grid.GetHeight, modelContext, systemId);
            width = GetResultConverter().ConvertFromFunc(grid.GetWidth, modelContext, systemId);
            validity = GetResultConverter().ConvertFromFunc(grid.GetValidity, modelContext, systemId);
            visibility = GetResultConverter().ConvertFromFunc(grid.GetVisibility, modelContext, systemId);
        }

        /// <summary>
        /// Each getter names the type its grid getter returns, string here, so the stored object is
        /// unpacked as that type.
        /// </summary>
        public SingleResult<string> GetLabel() => GetResultConverter().ConvertToSingleResult<string>(label);

        public SingleResult<string> GetHelp() => GetResultConverter().ConvertToSingleResult<string>(help);

        public SingleResult<AttributeHandlingEnum> GetHandling() => GetResultConverter().ConvertToSingleResult<AttributeHandlingEnum>(handling);

        public SingleResult<OrientationEnum> GetOrientation() => GetResultConverter().ConvertToSingleResult<OrientationEnum>(orientation);

        public ResultList<IUidVector> GetVectorList() => GetResultConverter().ConvertToResultList<IUidVector>(vectors);

        public SingleResult<HeightAndWidthEnum> GetHeight() => GetResultConverter().ConvertToSingleResult<HeightAndWidthEnum>(height);

        public SingleResult<HeightAndWidthEnum> GetWidth() => GetResultConverter().ConvertToSingleResult<HeightAndWidthEnum>(width);

        public SingleResult<bool> GetValidity() => GetResultConverter().ConvertToSingleResult<bool>(validity);

        public SingleResult<bool> GetVisibility() => GetResultConverter().ConvertToSingleResult<bool>(visibility);
    }
}
