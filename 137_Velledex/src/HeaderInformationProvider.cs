/*
 * Turns the EDD service's header lookup into a result object, so callers get a status instead of
 * an exception. Success pairs a status built with no arguments with the header. Any exception is
 * logged as an error under the "EDDL" and "General" categories and yields a
 * CanNoReturnHeaderInformation status with a null header.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Fdi.Core;
using System;
using System.Diagnostics;

public class HeaderInformationProvider : IHeaderInformationProvider
{
  private readonly IEddService m_eddService;
  private readonly ILogger m_logger;

  public HeaderInformationProvider(IEddService eddServiceArg, ILogger loggerArg)
  {
    m_eddService = eddServiceArg;
    m_logger = loggerArg;
  }

  public GetHeaderInformationResult GetHeaderInformation()
  {
    DdHeaderInformation ddtHeaderInformation;
    GetHeaderInformationResult getHeaderInformationResult;


    try
    {
      // An exception thrown here or while building the result on the next line goes to the catch
      // below.
      ddtHeaderInformation = m_eddService.GetHeaderInformation();
      getHeaderInformationResult = new GetHeaderInformationResult(new ConfigurationStatus(), ddtHeaderInformation);
    }
    catch (Exception errors)
    {
      LogEntry logEntry = new LogEntry
                            (
                              "Unable to retrieve header information",
                              new[] { "EDDL", "General" },
                              TraceEventType.Error

                            );
      logEntry.ExtendedProperties.Add("Exception", errors);
      m_logger.Log(logEntry);
      // Callers must check the status before reading the header, which is null on this path.
      getHeaderInformationResult = new GetHeaderInformationResult(new ConfigurationStatus(Velledex.CCS.Common.Status.StatusCodes.ConfigurationStatusCode.CanNoReturnHeaderInformation), null);
    }

    return getHeaderInformationResult;
  }
}
