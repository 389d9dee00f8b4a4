// Stands in for the larger program's logging assembly (TELTATRO.Common.Logging): only the members
// that the controls call.
namespace TELTATRO.Common.Logging;

public interface IErrorLogger
{
    void AddToErrorLog(Exception exception, LogMetaData metaData);

    void AddWarningToErrorLog(string message, LogMetaData metaData);
}

public class LogMetaData
{
    public static LogMetaData None { get; } = new LogMetaData(null);

    private LogMetaData(string? tenantCode) => TenantCode = tenantCode;

    public string? TenantCode { get; }

    public static LogMetaData Create(string tenantCode) => new LogMetaData(tenantCode);
}
