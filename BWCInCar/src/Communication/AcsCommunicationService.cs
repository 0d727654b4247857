/*
 * Wraps the ACS HTTP API. Each public method maps one call onto a relative endpoint constant and
 * hands it to one of two private helpers, PostAsync or GetAsync. Those helpers prefix the
 * configured base URL, send the request and return the response body as a string. Request bodies
 * are serialized to JSON by GetStringContentData. A non-success status is logged, and any
 * exception is logged and recorded as a telemetry error; both give null, so callers see either a
 * body or null. GetCamerasAsync is the one method that parses the body, into a camera list.
 */
using System.Net.Http.Json;
using System.Text;
using BWC.In.Car.Common;
using BWC.In.Car.ComponentConfiguration.Model;
using BWC.In.Car.Telemetry;
using BWC.In.Car.Telemetry.Model;
using BWC.In.Car.Communication.Model;
using BWC.In.Car.WebPage.Model;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace BWC.In.Car.Communication;

/// <summary>
/// Provides methods for communicating with ACS API
/// </summary>
public class AcsCommunicationService : IAcsCommunicationService
{
    /// <summary>
    /// Shared client used for every request; the helpers dispose each response but not the client.
    /// </summary>
    private readonly HttpClient httpClient;
    private readonly ILogger<AcsCommunicationService> logger;
    /// <summary>
    /// Receives the message and stack trace of any exception raised while a request is sent or
    /// read.
    /// </summary>
    private readonly TelemetryData telemetryData;
    /// <summary>
    /// Supplies AcsServerBaseUrl, which is prepended to every endpoint, and the text logged when a
    /// request throws.
    /// </summary>
    private readonly Configuration configuration;

    /// <summary>
    /// Constructor AcsCommunicationService with dependencies resolved using dependency injection
    /// </summary>
    /// <param name="httpClient">HttpClient is injected into ACS handler that is used for service communication </param>
    /// <param name="logger"></param>
    /// <param name="telemetryData"></param>
    /// <param name="configuration"></param>
    public AcsCommunicationService(HttpClient httpClient, ILogger<AcsCommunicationService> logger, TelemetryData telemetryData, Configuration configuration)
    {
        this.httpClient = httpClient;
        this.logger = logger;
        this.telemetryData = telemetryData;
        this.configuration = configuration;
    }

    /// <inheritdoc />
    public async Task<string?> SetBookmarkAsync(CreateBookmarkDto createBookmarkDto, CancellationToken ct)
    {
        // The content is disposed only when this method returns, after PostAsync has finished
        // sending it.
        using var contentData = GetStringContentData(createBookmarkDto);
        var httpResult = await PostAsync(StringConstants.AddBookmarkUrl, contentData, ct);
        return httpResult;
    }

    /// <inheritdoc />
    public async Task<string?> StopRecordingAsync(string cameraId, CancellationToken ct)
    {
        var httpResult = await StartStopRecordingAsync(StringConstants.StopRecordingUrl, cameraId, ct);
        return httpResult;
    }

    /// <inheritdoc />
    public async Task<string?> StartRecordingAsync(string cameraId, CancellationToken ct)
    {
        var httpResult = await StartStopRecordingAsync(StringConstants.StartRecordingUrl, cameraId, ct);
        return httpResult;
    }

    /// <inheritdoc />
    public async Task<List<GetCamera>> GetCamerasAsync(CancellationToken ct)
    {
        var response = await GetAsync(StringConstants.GetCamerasUrl, ct);
        if (response == null)
        {
            // A failed or thrown GET gives null, which is reported to the caller as an empty list
            // instead.
            return new List<GetCamera>();
        }
        // Parsing happens only here; the other GET methods return the raw body for the caller to
        // interpret.
        var cameraModels = JsonConvert.DeserializeObject<List<GetCamera>>(response);
        return cameraModels;
    }

    /// <inheritdoc />
    public async Task<string?> GetServerTelemetrySettingsAsync(CancellationToken ct)
    {
        var response = await GetAsync(StringConstants.GetServerTelemetrySettings, ct);
        return response;
    }

    /// <inheritdoc />
    public async Task<string?> GetSystemInformationAsync(CancellationToken ct)
    {
        var response = await GetAsync(StringConstants.GetSystemInformation, ct);
        return response;
    }

    /// <inheritdoc />
    public async Task<string?> GetPluginsAsync(CancellationToken ct)
    {
        var response = await GetAsync(StringConstants.GetPlugins, ct);
        return response;
    }

    /// <inheritdoc />
    public async Task<string?> GetAcsApiVersionAsync(CancellationToken ct)
    {
        var response = await GetAsync(StringConstants.GetAcsApiVersionUrl, ct);
        return response;
    }

    /// <inheritdoc />
    public async Task<string?> AddWebPageAsync(AddWebPageRequestDto addWebPageRequest, CancellationToken ct)
    {
        using var contentData = GetStringContentData(addWebPageRequest);
        var httpResult = await PostAsync(StringConstants.WebPageFacadeAddPath, contentData, ct);
        return httpResult;
    }

    /// <inheritdoc />
    public async Task<string?> GetWebPageListAsync(RangeDto rangeDto, CancellationToken ct)
    {
        using var contentData = GetStringContentData(rangeDto);
        var httpResult = await PostAsync(StringConstants.WebPageFacadeListPath, contentData, ct);
        return httpResult;
    }

    /// <inheritdoc />
    public async Task<string?> AddAuditLogAsync(AuditLogDataDto auditLogRequest, CancellationToken ct)
    {
        using var contentData = GetStringContentData(auditLogRequest);
        var httpResult = await PostAsync(StringConstants.AddAuditLogEntryUrl, contentData, ct);
        return httpResult;
    }

    /// <summary>
    /// Shared by start and stop: the endpoint URL alone decides which operation runs, and the body
    /// is the same camera wrapper in both cases.
    /// </summary>
    private async Task<string?> StartStopRecordingAsync(string url, string cameraId, CancellationToken ct)
    {
        // Wrapping the id gives the nested JSON body {"CameraId":{"Id":"..."}} under Newtonsoft's
        // default property naming.
        var camera = new Model.Camera { CameraId = new CameraId(cameraId) };
        using var contentData =
            GetStringContentData(camera);
        var httpResult = await PostAsync(url, contentData, ct);
        if (httpResult == null)
        {
            // A null result here means either a non-success status or an exception, and PostAsync
            // has already logged both of them.
            logger.LogInformation("Failed to start recording on camera: {camera.CameraId.Id}", camera.CameraId.Id);
        }
        return httpResult;
    }

    /// <summary>
    /// Make an HTTP POST request to ACS 
    /// </summary>
    /// <param name="url">Url to make the request to</param>
    /// <param name="contentData">Content data that should be part of the request</param>
    /// <param name="ct">CancellationToken</param>
    /// <returns>Return string from the Response Content</returns>
    private async Task<string?> PostAsync(string url, HttpContent contentData, CancellationToken ct)
    {
        try
        {
            string acsApiUrl = configuration.AcsServerBaseUrl + url;
            using var response = await httpClient.PostAsync(acsApiUrl, contentData, ct);
            // Only a success status yields the body. On every path, the using declaration disposes
            // the response.
            if (response.IsSuccessStatusCode)
            {
                var httpResult = await response.Content.ReadAsStringAsync(ct);
                return httpResult;
            }

            logger.LogWarning("Facade: {url} Status code: {response.StatusCode}. Reason: {response.ReasonPhrase}", url, response.StatusCode, response.ReasonPhrase);
            return null;

        }
        catch (Exception ex)
        {
            // Connection settings are logged to help diagnose the failure. This catch also absorbs
            // cancellation through ct, so a cancelled call returns null instead of throwing.
            logger.LogInformation("{configuration.ToString()}", configuration.ToString());
            telemetryData.AddOrUpdateTelemetryErrors(ex.Message, ex.StackTrace);
            return null;
        }
    }

    /// <summary>
    /// Make an HTTP GET request to ACS
    /// </summary>
    /// <param name="url"></param>
    /// <param name="ct"></param>
    /// <returns></returns>
    private async Task<string?> GetAsync(string url, CancellationToken ct)
    {
        try
        {
            string acsApiUrl = configuration.AcsServerBaseUrl + url;
            using var response = await httpClient.GetAsync(acsApiUrl, ct);
            if (response.IsSuccessStatusCode)
            {
                var httpResult = await response.Content.ReadAsStringAsync(ct);
                return httpResult;
            }

            logger.LogWarning("Facade: {url} Status code: {response.StatusCode}. Reason: {response.ReasonPhrase}", url, response.StatusCode, response.ReasonPhrase);
            return null;
        }
        catch (Exception ex)
        {
            // Network-level failures additionally get a warning with the URL and the full
            // exception; other exceptions reach only the information log and telemetry.
            if (ex is HttpRequestException)
            {
                logger.LogWarning("{url}\n\t{ex}", url, ex);
            }

            logger.LogInformation("{configuration.ToString()}", configuration.ToString());
            telemetryData.AddOrUpdateTelemetryErrors(ex.Message, ex.StackTrace);
            return null;
        }
    }

    /// <summary>
    /// Serializes the obj to JSON string content
    /// </summary>
    /// <param name="obj"></param>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    private StringContent GetStringContentData<T>(T obj)
    {
        // Serialized with Newtonsoft defaults, so property names keep their C# casing. The caller
        // owns the returned content and disposes it.
        var strObj = JsonConvert.SerializeObject(obj);
        return new StringContent(strObj, Encoding.UTF8, "application/json");
    }
}
