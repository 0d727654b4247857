using Newtonsoft.Json;

namespace BWC.In.Car.WebPage.Model;

/// <summary>
/// The web page.
/// </summary>
public class WebPagesDto
{
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="webPageDataDto">WebPageDataDto</param>
    public WebPagesDto(IEnumerable<WebPageDataDto> webPageDataDto) => WebPageDataDto = webPageDataDto;

    /// <summary>
    /// Default constructor
    /// </summary>
    public WebPagesDto()
        : this(new List<WebPageDataDto>())
    { }

    /// <summary>
    /// Gets the array of web pages item.
    /// </summary>
    [JsonProperty("WebPages")]
    public IEnumerable<WebPageDataDto> WebPageDataDto { get; }
}
