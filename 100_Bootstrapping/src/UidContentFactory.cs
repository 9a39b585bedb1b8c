/*
 * Turns decoded model records into content objects by looking up a creator function keyed on the
 * record's runtime type and invoking it with the record, model context and reader system id. The
 * table is filled once in the constructor. The layout-style records (menu, window, page, group,
 * dialog, table) all become LayoutContent, while edit display, chart, grid and write-as-one
 * records each get their own content type. Status records are built with the status serializer
 * instead of the result converter, and graphs skip the table and go through a separate method.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.Serialization.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status.Serializer;
using Velledex.CCS.InformationModel.Data.UidModels;
using Velledex.CCS.InformationModel.Interfaces;

public class UidContentFactory : IUidContentFactory
{
    /// <summary>
    /// This is settable after construction and is read only when a creator runs, so it must be
    /// assigned before CreateUidContent is called for any kind that takes a converter; otherwise
    /// those contents are built with null.
    /// </summary>
    public IUidResultConverter ResultConverter { get; set; }
    private readonly IStatusSerializer _statusSerializer;
    private readonly IUidWaveformFactory _waveformFactory;
    private readonly IUidAxisFactory _axisFactory;
    /// <summary>
    /// Maps each supported record type to the private method that builds its content; twelve types
    /// are registered.
    /// </summary>
    private readonly Dictionary<Type,Func<BaseRecord,IModelContext,SystemId,IUidContent>> _decodingFactories;

    public UidContentFactory(IStatusSerializer statusSerializer, IUidWaveformFactory waveformFactory, IUidAxisFactory axisFactory)
    {
        _statusSerializer = statusSerializer;
        _waveformFactory = waveformFactory;
        _axisFactory = axisFactory;
        _decodingFactories = new Dictionary<Type, Func<BaseRecord, IModelContext, SystemId, IUidContent>>
                            {
                                { typeof(MenuT), CreateMenuDecoder },
                                { typeof(WindowT), CreateWindowDecoder },
                                { typeof(PageT), CreatePageDecoder },
                                { typeof(GroupT), CreateGroupDecoder },
                                { typeof(DialogT), CreateDialogDecoder },
                                { typeof(TableT), CreateTableDecoder },
                                { typeof(EditDisplayT), CreateEditDisplayDecoder },
                                { typeof(ChartT), CreateChartDecoder },
                                { typeof(GridT), CreateGridDecoder },
                                { typeof(ElementStatusT), CreateElementStatusDecoder },
                                { typeof(AttributeStatusT), CreateAttributeStatusDecoder },
                                { typeof(WriteAsOneT), CreateWriteAsOneDecoder }
                            };
    }

    /// <summary>
    /// The lookup uses the exact runtime type, so a record whose type is not one of the twelve
    /// keys, a subclass of a key included, makes the dictionary indexer throw KeyNotFoundException,
    /// and a null token fails at GetType. For example, a ChartT record finds CreateChartDecoder and
    /// comes back as ChartContent2.
    /// </summary>
    public IUidContent CreateUidContent(BaseRecord token, IModelContext context, SystemId readerSystemId)
    {
        return _decodingFactories[token.GetType()]( token, context, readerSystemId );
    }

    public IUidGraphContent CreateUidGraphContent(Graph token, IModelContext context, SystemId readerSystemId)
    {
		// Graphs go through their own method rather than the type table, and get the waveform and
		// axis factories instead of the result converter.
		return new GraphContent2( token, context, _waveformFactory, _axisFactory, readerSystemId);
	}

	/// <summary>
	/// The six layout creators cast the record to LayoutT and differ only in which table key
	/// selects them.
	/// </summary>
	private IUidContent CreateMenuDecoder( BaseRecord token, IModelContext context, SystemId readerSystemId )
    {
        return new LayoutContent((LayoutT) token, ResultConverter, context, readerSystemId);
    }

    private IUidContent CreateWindowDecoder( BaseRecord token, IModelContext context, SystemId readerSystemId )
    {
        return new LayoutContent((LayoutT) token, ResultConverter, context, readerSystemId);
    }

    private IUidContent CreatePageDecoder( BaseRecord token, IModelContext context, SystemId readerSystemId )
    {
        return new LayoutContent((LayoutT) token, ResultConverter, context, readerSystemId);
    }

    private IUidContent CreateGroupDecoder( BaseRecord token, IModelContext context, SystemId readerSystemId )
    {
        return new LayoutContent((LayoutT) token, ResultConverter, context, readerSystemId);
    }

    private IUidContent CreateDialogDecoder( BaseRecord token, IModelContext context, SystemId readerSystemId )
    {
        return new LayoutContent((LayoutT) token, ResultConverter, context, readerSystemId);
    }

    private IUidContent CreateTableDecoder( BaseRecord token, IModelContext context, SystemId readerSystemId )
    {
        return new LayoutContent((LayoutT) token, ResultConverter, context, readerSystemId);
    }

    private IUidContent CreateEditDisplayDecoder( BaseRecord token, IModelContext context, SystemId readerSystemId )
    {
        return new EditDisplayContent((EditDisplayT) token, ResultConverter, context, readerSystemId);
    }

    private IUidContent CreateChartDecoder( BaseRecord token, IModelContext context, SystemId readerSystemId )
    {
        return new ChartContent2((ChartT) token, ResultConverter, context, readerSystemId);
    }

    private IUidContent CreateGridDecoder( BaseRecord token, IModelContext context, SystemId readerSystemId )
    {
        return new GridContent((GridT) token, ResultConverter, context, readerSystemId);
    }

    /// <summary>
    /// Status contents take only the record, serializer and context; the reader system id is
    /// accepted to match the table's delegate signature but is not passed on.
    /// </summary>
    private IUidContent CreateElementStatusDecoder( BaseRecord token, IModelContext context, SystemId readerSystemId )
    {
        return new ElementStatus((ElementStatusT) token, _statusSerializer, context);
    }

    private IUidContent CreateAttributeStatusDecoder( BaseRecord token, IModelContext context, SystemId readerSystemId )
    {
        return new AttributeStatusContent((AttributeStatusT) token, _statusSerializer, context);
    }

	/// <summary>
	/// Write-as-one records use the result converter, as the layout kinds do, rather than the
	/// status serializer.
	/// </summary>
	private IUidContent CreateWriteAsOneDecoder( BaseRecord token, IModelContext context, SystemId readerSystemId )
	{
		return new WriteAsOneContentUid( (WriteAsOneT)token, ResultConverter, context, readerSystemId );
	}
}
