/*
 * Pairs a model graph with the attribute read info that belongs to it. Both are set once by the
 * constructor and only readable from outside, because the setters are private.
 */
using Velledex.CCS.InformationModel.Data.UidModels;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

public class GraphBinding
{
    private Graph modelGraph;
    private AttributeReadInfo readInfo;

    public Graph ModelGraph
    {
        get { return modelGraph; }
        private set
        {
            modelGraph = value;
        }
    }

    public AttributeReadInfo ReadInfo
    { 
        get { return readInfo; }
        private set
        {
            readInfo = value;
        }
    }

    /// <summary>
    /// Stores both arguments as given, without null checks.
    /// </summary>
    public GraphBinding(Graph modelGraph, AttributeReadInfo readInfo)
    {
        this.ModelGraph = modelGraph;
        this.ReadInfo = readInfo;
    }

}
