using BWC.In.Car.Common;
using BWC.In.Car.ComponentConfiguration;
using BWC.In.Car.Communication.Model;
using BWC.In.Car.WebPage.Model;
using Newtonsoft.Json;

namespace BWC.In.Car.Communication
{
    public interface IAcsCommunicationService
    {
        /// <summary>
        /// This function will set the bookmark in the ACS server core.
        /// </summary>
        Task<string> SetBookmarkAsync(CreateBookmarkDto createBookmarkDto, CancellationToken ct);

        /// <summary>
        /// This function will stop the recording and return the Audit log id.
        /// </summary>
        Task<string> StopRecordingAsync(string cameraId, CancellationToken ct);

        /// <summary>
        /// This function will start the recording and return the Audit log id.
        /// </summary>
        Task<string> StartRecordingAsync(string cameraId, CancellationToken ct);

        /// <summary>
        /// This function will return the cameras in range.
        /// </summary>
        Task<List<GetCamera>> GetCamerasAsync(CancellationToken ct);

        /// <summary>
        /// This function will return a string containing the JSON data for the telemetry settings.
        /// </summary>
        Task<string> GetServerTelemetrySettingsAsync(CancellationToken ct);

        /// <summary>
        /// This function will return a string containing the JSON data for the system information.
        /// </summary>
        Task<string> GetSystemInformationAsync(CancellationToken ct);

        /// <summary>
        /// This function will return a string containing the JSON data for the plugins.
        /// </summary>
        Task<string> GetPluginsAsync(CancellationToken ct);

        /// <summary>
        /// This function will return a string containing the version information for API's.
        /// </summary>
        Task<string> GetAcsApiVersionAsync(CancellationToken ct);

        Task<string> AddWebPageAsync(WebPage.Model.AddWebPageRequestDto addWebPageRequest, CancellationToken ct);

        Task<string> GetWebPageListAsync(WebPage.Model.RangeDto rangeDto, CancellationToken ct);

        Task<string> AddAuditLogAsync(AuditLogDataDto auditLogRequest, CancellationToken ct);
    }
}
