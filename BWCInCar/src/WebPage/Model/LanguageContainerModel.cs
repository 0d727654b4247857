using Newtonsoft.Json;

namespace BWC.In.Car.WebPage.Model;

/// <summary>
/// The navigation web page language string container
/// </summary>
public class LanguageContainerModel
{
    /// <summary>
    /// Arabic
    /// </summary>
    [JsonProperty("ar")]
    public string? Ar { get; set; }

    /// <summary>
    /// Chinese Simplified
    /// </summary>
    [JsonProperty("zh-Hans")]
    public string? ZhHans { get; set; }

    /// <summary>
    /// Chinese Traditional
    /// </summary>
    [JsonProperty("zh-Hant")]
    public string? ZhHant { get; set; }

    /// <summary>
    /// Czech
    /// </summary>
    [JsonProperty("cs")]
    public string? Cs { get; set; }

    /// <summary>
    /// Dutch
    /// </summary>
    [JsonProperty("nl")]
    public string? Nl { get; set; }

    /// <summary>
    /// Finnish
    /// </summary>
    [JsonProperty("fi")]
    public string? Fi { get; set; }

    /// <summary>
    /// French
    /// </summary>
    [JsonProperty("fr")]
    public string? Fr { get; set; }

    /// <summary>
    /// German
    /// </summary>
    [JsonProperty("de")]
    public string? De { get; set; }

    /// <summary>
    /// Hebrew
    /// </summary>
    [JsonProperty("he")]
    public string? He { get; set; }

    /// <summary>
    /// Italian
    /// </summary>
    [JsonProperty("it")]
    public string? It { get; set; }

    /// <summary>
    /// Japanese
    /// </summary>
    [JsonProperty("ja")]
    public string? Ja { get; set; }

    /// <summary>
    /// Korean
    /// </summary>
    [JsonProperty("ko")]
    public string? Ko { get; set; }

    /// <summary>
    /// Persian
    /// </summary>
    [JsonProperty("fa")]
    public string? Fa { get; set; }

    /// <summary>
    /// Polish
    /// </summary>
    [JsonProperty("pl")]
    public string? Pl { get; set; }

    /// <summary>
    /// Portuguese (Brazil)
    /// </summary>
    [JsonProperty("pt-BR")]
    public string? Pt { get; set; }

    /// <summary>
    /// Russian
    /// </summary>
    [JsonProperty("ru")]
    public string? Ru { get; set; }

    /// <summary>
    /// Spanish
    /// </summary>
    [JsonProperty("es")]
    public string? Es { get; set; }

    /// <summary>
    /// Thai
    /// </summary>
    [JsonProperty("th")]
    public string? Th { get; set; }

    /// <summary>
    /// Turkish
    /// </summary>
    [JsonProperty("tr")]
    public string? Tr { get; set; }

    /// <summary>
    /// Vietnamese
    /// </summary>
    [JsonProperty("vi")]
    public string? Vi { get; set; }

    /// <summary>
    /// Swedish
    /// </summary>
    [JsonProperty("sv")]
    public string? Sv { get; set; }

    /// <summary>
    /// English
    /// </summary>
    [JsonProperty("en")]
    public string? En { get; set; }
}
