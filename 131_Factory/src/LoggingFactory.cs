/*
 * Creates logging parts: each CreateWriter call returns a new NullLogWriter, and each
 * CreateFormatter call builds a LogFormatter around the constructor's logger.
 */
using Velledex.CCS.Common.Logging.Interfaces;

public class LoggingFactory : ILoggingFactory
{
    private readonly ILogger _logger;

    public LoggingFactory(ILogger logger)
    {
        _logger = logger;
    }

    public ILogWriter CreateWriter()
    {
        return new NullLogWriter();
    }

    public ILogFormatter CreateFormatter()
    {
        return new LogFormatter(_logger);
    }
}
