using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Async;
using Velledex.CCS.InformationModel.Interfaces.Results;
using System;

using System.Collections.Generic;

/// <summary>
/// This pairs the read responses, by position, with the parameters recorded through AddParameter.
/// The parameters must be added in the same order as the responses.
/// </summary>
public class ParameterValueBatch
{
    #region Private fields
    private readonly AsyncResult<ResultList<ParameterValuePair>> ParameterValuePairAsyncResult;

    /// <summary>
    /// There is one response per requested parameter, in request order.
    /// </summary>
    private readonly List<SendRequestVariableResult> sendRequestVariableResults; /// responses where received for each parameter

    /// <summary>
    /// This is the position in sendRequestVariableResults, and it runs from 0 up to Count, where
    /// IsExhausted becomes true.
    /// </summary>
    private int indexOfResponses; /// the current index of the processing of those responses


    private readonly List<SingleResult<IParameter>> sendRequestVariableParameters = new List<SingleResult<IParameter>>();
    #endregion

    #region Constructor
    /// <summary>
    /// Constructor that takes the received responses where received for each parameter and the completed AsyncResult to set when the data is completely processed.
    /// </summary>
    /// <param name="sendRequestVariableResults">Received responses where received for each parameter.</param>
    /// <param name="valueAsyncResult">Completed AsyncResult to set when the data is completely processed.</param>
    public ParameterValueBatch(List<SendRequestVariableResult> sendRequestVariableResults, AsyncResult<ResultList<ParameterValuePair>> valueAsyncResult)
    {
        this.ParameterValuePairAsyncResult = valueAsyncResult;
        this.sendRequestVariableResults = sendRequestVariableResults;
        this.indexOfResponses = 0;
    }
    #endregion
    #region Public Properties

    /// <summary>
    /// Determines if all responses have been processed
    /// </summary>
    public bool IsExhausted
    {
        get
        {
            return this.indexOfResponses >= this.sendRequestVariableResults.Count;
        }
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Adds the given parameter as the source of the response with the matching index.
    /// </summary>
    /// <param name="parameter">The IParameter object that was the source for the response.</param>
    public void AddParameter(SingleResult<IParameter> parameter)
    {
        // The position in this list is what pairs the parameter with a response, so adding the
        // third parameter matches it to the third response.
        this.sendRequestVariableParameters.Add(parameter);
    }

    /// <summary>
    /// This pairs response[i] with parameter[i] for each added parameter. If more parameters are
    /// added than there are responses, indexing throws ArgumentOutOfRangeException; extra responses
    /// are ignored.
    /// </summary>
    public IEnumerable<SingleResult<ParameterValuePair>> GetParameterValuePairs()
    {
        List<SingleResult<ParameterValuePair>> results = new List<SingleResult<ParameterValuePair>>();
        int index = 0;

        foreach (var item in this.sendRequestVariableParameters)
        {
            var parameterValue = new SingleResult<ParameterValuePair>(
                new ParameterValuePair(this.sendRequestVariableResults[index].Value, this.sendRequestVariableParameters[index]));

            results.Add(parameterValue);

            index++;
        }

        return results;
    }

    public void SetCompleted(ResultList<ParameterValuePair> results, Exception exception, bool allCompleted)
    {
        ParameterValuePairAsyncResult.SetAsCompleted(results, exception, allCompleted);
    }

    /// <summary>
    /// Calling this once IsExhausted is true throws ArgumentOutOfRangeException, so check
    /// IsExhausted before each call.
    /// </summary>
    public SendRequestVariableResult GetCurrentResult()
    {
        return this.sendRequestVariableResults[this.indexOfResponses];
    }

    public void Advance()
    {
        this.indexOfResponses++;
    }
    #endregion
}
