/*
 * Registers one ACS navigation page per WebPageType value without duplicating pages.
 * AddWebPagesAsync first fetches the existing page list. Then, for each type, it builds an add
 * request and sends it only when no existing page has the same key. The private helpers catch, log
 * and turn into null any exception from communication or JSON parsing, so the public method logs
 * warnings instead of throwing.
 */
using BWC.In.Car.Common;
using BWC.In.Car.Communication;
using BWC.In.Car.WebPage.Model;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace BWC.In.Car.WebPage;

/// <inheritdoc cref="IWebPageService" />
public class WebPageService : IWebPageService
{
    private readonly ILogger logger;
    private readonly IAcsCommunicationService acsCommunicationService;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="acsCommunicationService">Communi cation with ACS</param>
    /// <param name="logger">ILogger</param>
    public WebPageService(
        IAcsCommunicationService acsCommunicationService,
        ILogger<WebPageService> logger)
    {
        this.acsCommunicationService = acsCommunicationService;
        this.logger = logger;
    }

    /// <inheritdoc />
    public async Task AddWebPagesAsync(CancellationToken ct)
    {
        var existingWebPages = await GetWebpageListAsync(ct);

        // A null list means the fetch or its parsing failed. The whole run stops here so that
        // pages already present are not added again.
        if (existingWebPages == null)
        {
            logger.LogWarning("AddWebPagesAsync was unable to add web pages");
            return;
        }

        // Enum.GetValues yields every declared WebPageType, so a new enum value joins this loop
        // automatically.
        foreach (WebPageType pageType in Enum.GetValues(typeof(WebPageType)))
        {
            var addWebPageRequest = GetAddWebRequestFromWebPageType(pageType);

            // Matching is by Key alone, which is the page id as a string. A page that exists with
            // different names, URI or icon is therefore left unchanged.
            if (!existingWebPages.Any(p => p.Key == addWebPageRequest.AddWebPageDataDto.Key))
            {
                var webPageDataDto = await AddWebPageAsync(addWebPageRequest, ct);

                // A null result covers both a caught exception and a response body that
                // deserializes to null.
                if (webPageDataDto is null)
                {
                    logger.LogWarning($"{nameof(AddWebPagesAsync)} was unable to add page {pageType}");
                }
                else
                {
                    logger.LogInformation($"Successfully added page {pageType}");
                }
            }
            else
            {
                logger.LogInformation($"Page {pageType} already exists");
            }
        }
    }

    private async Task<WebPageDataDto?> AddWebPageAsync(AddWebPageRequestDto addWebPageRequest, CancellationToken ct)
    {
        try
        {
            var response = await acsCommunicationService.AddWebPageAsync(addWebPageRequest, ct);
            var addedWebPage = JsonConvert.DeserializeObject<WebPageDataDto>(response);

            return addedWebPage;
        }
        catch (Exception ex)
        {
            logger.LogError(ex, $"{nameof(AddWebPageAsync)} failed to add web page");
            return null;
        }
    }

    private async Task<IEnumerable<WebPageDataDto>?> GetWebpageListAsync(CancellationToken ct)
    {
        try
        {
            // A default RangeDto requests elements from index 0 with a count of int.MaxValue, so
            // the request itself sets no practical upper limit on pages.
            var webPageListResponse = await acsCommunicationService.GetWebPageListAsync(new RangeDto(), ct);
            var webPageList = JsonConvert.DeserializeObject<WebPagesDto>(webPageListResponse);

            // The null-forgiving operator only suppresses the warning. A null result would throw
            // here, be caught below and return null.
            return webPageList!.WebPageDataDto;
        }
        catch (Exception ex)
        {
            logger.LogError(ex, $"{nameof(GetWebpageListAsync)} failed to get existing web pages in ACS");
            return null;
        }
    }

    /// <summary>
    /// Both pages share the plugin, help topic, page type, group names, permission, production
    /// status and a default icon with no SVG or colour. Only the names, id, URI and tool tips
    /// differ, and the URI joins the LocalWeb address to the page name.
    /// </summary>
    private AddWebPageRequestDto? GetAddWebRequestFromWebPageType(WebPageType webPageType)
    {
        switch (webPageType)
        {
            case WebPageType.Cameras:
                return new AddWebPageRequestDto
                (
                    new AddWebPageDataDto
                    (
                        LanguageConstants.GetTranslationCamerasPage,
                        StringConstants.CamerasPageId.ToString(),
                        $"{StringConstants.LocalWebIp}/{StringConstants.CamerasPageName}",
                        StringConstants.PluginId,
                        StringConstants.HelpTopicId,
                        LanguageConstants.GetTranslationCamerasPageToolTips,
                        StringConstants.ConfigurationPageType,
                        LanguageConstants.EventBridgeForOnLogicTranslation,
                        StringConstants.ConfigurationPermission,
                        StringConstants.ProductionStatus,
                        new IconDto(null, null, true)
                    )
                );
            case WebPageType.Settings:
                return new AddWebPageRequestDto
                (
                    new AddWebPageDataDto
                    (
                        LanguageConstants.GetTranslationSettingsPage,
                        StringConstants.SettingsPageId.ToString(),
                        $"{StringConstants.LocalWebIp}/{StringConstants.SettingsPageName}",
                        StringConstants.PluginId,
                        StringConstants.HelpTopicId,
                        LanguageConstants.GetTranslationSettingsPageToolTips,
                        StringConstants.ConfigurationPageType,
                        LanguageConstants.EventBridgeForOnLogicTranslation,
                        StringConstants.ConfigurationPermission,
                        StringConstants.ProductionStatus,
                        new IconDto(null, null, true)
                    )
                );
            default:
                return null;
        }
    }
}
