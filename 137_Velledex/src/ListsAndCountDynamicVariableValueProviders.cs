/*
 * Two arithmetic helpers compare int or long values by distance, and a reference-list provider
 * caches list-and-count parameter tables per block. BuildReferenceList must run first: it asks the
 * EDD service for each block's table and stores it under the block's instance number.
 * GetListAndCountParameters and GetDefaultValue then read that cache. GetDefaultValue gives a
 * count variable a host default of zero when that variable is listed as a count reference in its
 * block's table.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Zero starts at int.MaxValue, Add yields an absolute difference rather than a sum, and Clamp
/// picks the nearer of two candidates.
/// </summary>
public class IntegerRange : IArithmeticOperator<int>
{
    #region Constructors

    public IntegerRange()
    {
        this.Zero = int.MaxValue;
    }

    #endregion Constructors

    #region Public Properties

    public int Zero { get; private set; }

    #endregion Public Properties

    #region Public Methods

    public int Add(int currentValue, int newValue)
    {
        return Math.Abs(currentValue - newValue);
    }

    public int Convert(object value)
    {
        return System.Convert.ToInt32(value);
    }

    public int Clamp(int currentValue, int newValue, int firstValue)
    {
        // Returns whichever candidate is nearer to currentValue, and ties go to newValue; e.g.
        // current 10, new 7, first 14 gives distances 3 and 4, so the result is 7.
        return Math.Abs(currentValue - this.Convert(newValue)) <= Math.Abs(currentValue - this.Convert(firstValue)) ? newValue : firstValue;
    }

    public bool IsBetween(int currentValue, int newValue, int firstValue)
    {
        // Both ends are inclusive, with newValue as the lower bound and firstValue as the upper;
        // if newValue exceeds firstValue, no value is between.
        return currentValue >= newValue && currentValue <= firstValue;
    }

    public bool IsGreater(int currentValue, int newValue)
    {
        // True only when currentValue is strictly less than newValue.
        return currentValue < newValue;
    }

    #endregion Public Methods
}

/// <summary>
/// Same operations as IntegerRange over long, with Zero starting at long.MaxValue.
/// </summary>
public class LongRange : IArithmeticOperator<long>
{
    #region Constructors

    public LongRange()
    {
        this.Zero = long.MaxValue;
    }

    #endregion Constructors

    #region Public Properties

    public long Zero { get; private set; }

    #endregion Public Properties

    #region Public Methods

    public long Add(long currentValue, long newValue)
    {
        return Math.Abs(currentValue - newValue);
    }

    public long Convert(object value)
    {
        return System.Convert.ToInt64(value);
    }

    public long Clamp(long currentValue, long newValue, long firstValue)
    {
        return Math.Abs(currentValue - this.Convert(newValue)) <= Math.Abs(currentValue - this.Convert(firstValue)) ? newValue : firstValue;
    }

    public bool IsBetween(long currentValue, long newValue, long firstValue)
    {
        return currentValue >= newValue && currentValue <= firstValue;
    }

    public bool IsGreater(long currentValue, long newValue)
    {
        return currentValue < newValue;
    }

    #endregion Public Methods
}

public class ListCountProvider : IReferenceListProvider
{
    #region Private Fields

    private readonly IEddService eddService;
    private readonly IUserContextFactory userContextFactory;
    /// <summary>
    /// Holds tables keyed by the block instance number from the EDD service; only
    /// BuildReferenceList fills it, and nothing here clears it.
    /// </summary>
    private readonly IDictionary<int, List<ListAndCountParameter>> listAndCountParameters;
    /// <summary>
    /// True only while BuildReferenceList is fetching one block's table.
    /// </summary>
    private bool isUpdateCachedListAndCountParameters;

    #endregion Private Fields

    #region Constructors

    public ListCountProvider(IEddService eddService, IUserContextFactory userContextFactory)
    {
        this.eddService = eddService;
        this.userContextFactory = userContextFactory;
        this.listAndCountParameters = new Dictionary<int, List<ListAndCountParameter>>();
    }

    #endregion Constructors

    #region Public Methods

    public DefaultValue GetDefaultValue(IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier, CallHandleContext context)
    {
        if (idedValueItemReferenceIdentifier == null)
            throw new ArgumentNullException(nameof(idedValueItemReferenceIdentifier));

        // The item identifier itself is passed as the block identifier, so the EDD service
        // resolves the item's block instance; the cast throws InvalidCastException if a CountRefId
        // is of another type.
        foreach (var countParam in this.GetListAndCountParameters(idedValueItemReferenceIdentifier, context))
        {
            if (((DdItemReferenceIdentifier)countParam.CountRefId).ValueAccessKeyEquals(idedValueItemReferenceIdentifier))
            {
                return new DefaultValue(0, new Velledex.CCS.Common.Data.ValueData.DataQuality(Velledex.CCS.Common.Data.ValueData.QualityEnum.HostDefaultValue));
            }
        }

        // Null means the item is not a count reference in its block's cached table, which includes
        // the case where nothing is cached yet.
        return null;
    }

    public void BuildReferenceList(IReferenceListBuilder referenceListBuilder, CallHandleContext context)
    {
        // Building the List Counts Catch.
        var blockSet = referenceListBuilder.GetBlockSet(new Velledex.CCS.Configuration.Interfaces.Specifiers.GetBlockSetSpecifier(new ConfigurationReferenceIdentifier(),
            context.Context), context);

        var blockRefIds = new List<ReferenceIdentifier>();

        // A configuration with no blocks is handled as a single block named by a new
        // ConfigurationReferenceIdentifier.
        if (!blockSet.Blocks.Any())
        {
            blockRefIds.Add(new ConfigurationReferenceIdentifier());
        }
        else
        {
            foreach (var block in blockSet.Blocks)
            {
                blockRefIds.Add(block.Identifier);
            }
        }

        foreach (var blockRefId in blockRefIds)
        {
            // While this flag is set, GetListAndCountParameters returns an empty list, so lookups
            // made during table building see no count parameters.
            this.isUpdateCachedListAndCountParameters = true;
            var blockInstance = this.eddService.GetBlockInstanceFromRefId(blockRefId);
            // Dictionary.Add throws ArgumentException if two identifiers resolve to the same
            // instance or the build runs twice; if the table call throws, the flag stays set and
            // later lookups return empty lists.
            this.listAndCountParameters.Add(blockInstance, this.eddService.GetListCountVariableTable(blockRefId, context).ToList());
            this.isUpdateCachedListAndCountParameters = false;
        }
    }

    public IEnumerable<ListAndCountParameter> GetListAndCountParameters(ReferenceIdentifier blockRefId, CallHandleContext context)
    {
        if (this.isUpdateCachedListAndCountParameters)
        {
            return new List<ListAndCountParameter>();
        }

        var blockInstance = this.eddService.GetBlockInstanceFromRefId(blockRefId);

        if (this.listAndCountParameters.TryGetValue(blockInstance, out var listandcount))
        {
            // Returns the cached List itself, so a caller that changes the returned list also
            // changes the cache.
            return listandcount;
        }

        return new List<ListAndCountParameter>();
    }

    #endregion Public Methods
}
