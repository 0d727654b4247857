using BWC.In.Car.Communication.Model;
using Microsoft.Extensions.Logging;
using FluentValidation;
using BWC.In.Car.Common;

namespace BWC.In.Car.Communication;

/// <summary>
/// Audit Log Service provides the methods to add audit log to ACS
/// </summary>
public class AuditLogService : IAuditLogService
{
    private readonly IAcsCommunicationService acsCommunicationService;
    private readonly ILogger logger;

    /// <summary>
    /// Initializes a new instance of the AuditLogService class.
    /// </summary>
    /// <param name="acsCommunicationService"></param>
    /// <param name="logger"></param>
    public AuditLogService(IAcsCommunicationService acsCommunicationService, ILogger<AuditLogService> logger)
    {
        this.acsCommunicationService = acsCommunicationService;
        this.logger = logger;
    }

    /// <summary>
    /// Add audit logs to ACS
    /// </summary>
    /// <param name="message"></param>
    /// <param name="userToken"></param>
    /// <param name="ct"></param>
    public async Task AddAuditLogAsync(string message, string userToken, CancellationToken ct)
    {
        try
        {
            if (string.IsNullOrEmpty(userToken))
            {
                logger.LogWarning($"UserToken is missing can't send audit log with message: {message}");
                return;
            }
            var auditLogRequest = new AuditLogDataDto
            {
                PluginId = StringConstants.PluginId,
                OccurrenceTime = DateTimeOffset.UtcNow.ToString(StringConstants.AuditLogDateFormat, System.Globalization.CultureInfo.InvariantCulture),
                Message = message,
                UserToken = userToken
            };
            await acsCommunicationService.AddAuditLogAsync(auditLogRequest, ct);
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "AddAuditLogAsync failed to add audit log");
        }
    }

    /// <summary>
    /// LogRazorPage provides the methods to log from blazor pages
    /// </summary>
    /// <param name="message"></param>
    /// <param name="ex"></param>
    public void LogRazorPage<T>(string message, T pageName, Exception? ex = null)
    {
        if (ex == null)
        {
            logger.LogWarning($"{message} {pageName}");
            return;
        }
        logger.LogError($"{message} {pageName}. Exception : {ex}");
    }
}
