using Newtonsoft.Json;

namespace BWC.In.Car.WebPage.Model;

/// <summary>
/// The web page data.
/// </summary>
public class WebPageDataDto
{
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="webPageIdDto">WebPageIdDto</param>
    /// <param name="languageContainer">This contains all the names in all the languages.</param>
    /// <param name="key">The key. Unique key to identify the item.</param>
    /// <param name="toolTips">This contains all the tool tips in all the languages.</param>
    /// <param name="groupLanguageContainer">Names for group of navigation items in all languages.</param>
    /// <param name="icon">IconDto</param>
    public WebPageDataDto(
        WebPageIdDto? webPageIdDto,
        LanguageContainerModel languageContainer,
        string key,
        LanguageContainerModel toolTips,
        LanguageContainerModel? groupLanguageContainer,
        IconDto? icon
    )
    {
        WebPageIdDto = webPageIdDto ?? new WebPageIdDto(string.Empty);
        LanguageContainer = languageContainer;
        Key = key;
        ToolTips = toolTips;
        GroupLanguageContainer = groupLanguageContainer;
        Icon = icon;
    }

    /// <summary>
    /// Gets the identifier for the web page. Per use-case, always the same for both cameras/settings.
    /// </summary>
    [JsonProperty("WebPageId")]
    public WebPageIdDto WebPageIdDto { get; }

    /// <summary>
    /// Gets the container consisting words for the current web page in several languages.
    /// </summary>
    [JsonProperty("Names")]
    public LanguageContainerModel LanguageContainer { get; }

    /// <summary>
    /// Gets the key. Unique key to identify the item.
    /// </summary>
    [JsonProperty("Key")]
    public string Key { get; }

    /// <summary>
    /// Gets the web page tool tips, as a tooltip over the web page in the UI.
    /// </summary>
    [JsonProperty("ToolTips")]
    public LanguageContainerModel ToolTips { get; }

    /// <summary>
    /// Gets groups for the navigation item. The sub command does not return any group names.
    /// </summary>
    [JsonProperty("GroupNames")]
    public LanguageContainerModel? GroupLanguageContainer { get; }

    /// <summary>
    /// Gets Icon.
    /// </summary>
    [JsonProperty("Icon")]
    public IconDto? Icon { get; }
}
