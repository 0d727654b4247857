using Newtonsoft.Json;

namespace BWC.In.Car.WebPage.Model;

/// <summary>
/// Navigation Items.
/// </summary>
public class AddWebPageDataDto
{
    public AddWebPageDataDto(
        LanguageContainerModel languageContainer,
        string key,
        string uri,
        string pluginId,
        string helpTopicId,
        LanguageContainerModel toolTips,
        string type,
        LanguageContainerModel groupLanguageContainer,
        string userPermission,
        string productionStatus,
        IconDto iconDto)
    {
        LanguageContainer = languageContainer;
        Key = key;
        Uri = uri;
        PluginId = pluginId;
        HelpTopicId = helpTopicId;
        ToolTips = toolTips;
        Type = type;
        GroupLanguageContainer = groupLanguageContainer;
        UserPermission = userPermission;
        ProductionStatus = productionStatus;
        IconDto = iconDto;
    }

    /// <summary>
    /// The containers consisting of language keys and language text.
    /// The language keys can be any string and you should provide at least one.
    /// </summary>
    [JsonProperty("names")]
    public LanguageContainerModel LanguageContainer { get; }

    /// <summary>
    /// The key is a unique string for the navigation item. The application using the API decides the convention for this key.
    /// It is used in the root path for the item, which must match the authentication key for the page to be shown. The key
    /// cannot start with the string “__axis”as this is a reserved keyword.
    /// </summary>
    [JsonProperty("key")]
    public string Key { get; }

    /// <summary>
    /// The Uri must be unique and cannot be the same as an existing LocalWeb UI Uri. When the Uri is used to add an item to
    /// LocalWeb UI, it expands to SERVER_URL/local/PLUGIN_ID/URI, for example http://127.0.0.2/local/MyPackage/myplugin. When the item is
    /// clicked in the LocalWeb UI navigation menu, the URL for the opened file expands to SERVER_URL/local/PLUGIN_ID/URI/CURRENT_PLUGIN_SUB_DIR, for example
    /// http://127.0.0.2/local/MyPackage/myplugin/html, or SERVER_URL/local/PLUGIN_ID/URI/CURRENT_PLUGIN_SUB_DIR/external_site/HTML_FILE_PATH,
    /// for example http://127.0.0.2/local/MyPackage/myplugin/html/external_site/index.html.
    /// </summary>
    [JsonProperty("uri")]
    public string Uri { get; }

    /// <summary>
    /// Must match the plugin string in the main package.conf file.
    /// </summary>
    [JsonProperty("pluginId")]
    public string PluginId { get; }

    /// <summary>
    /// Must match the helpTopicId string in the main package.conf file.
    /// </summary>
    [JsonProperty("helpTopicId")]
    public string HelpTopicId { get; }

    /// <summary>
    /// The containers consisting of language keys and language text.
    /// The language keys can be any string and you should provide at least one.
    /// </summary>
    [JsonProperty("toolTips")]
    public LanguageContainerModel ToolTips { get; }

    /// <summary>
    /// A page or group item. For valid values, see the navigation items documentation.
    /// </summary>
    [JsonProperty("type")]
    public string Type { get; }

    /// <summary>
    /// The containers consisting of language keys and language text.
    /// The language keys can be any string and you should provide at least one.
    /// </summary>
    [JsonProperty("groupNames")]
    public LanguageContainerModel GroupLanguageContainer { get; }

    /// <summary>
    /// The userPermission parameter is optional. If set, it controls to which groups in ACS each user belongs. See the navigation items documentation about assigning user rights.
    /// </summary>
    [JsonProperty("userPermission")]
    public string UserPermission { get; }

    /// <summary>
    /// Should be null or Dev or Beta or Release (for release navigation shows the support email)
    /// </summary>
    [JsonProperty("productionStatus")]
    public string? ProductionStatus { get; }

    /// <summary>
    /// See the navigation items documentation for more information.
    /// </summary>
    [JsonProperty("icon")]
    public IconDto IconDto { get; }
}
