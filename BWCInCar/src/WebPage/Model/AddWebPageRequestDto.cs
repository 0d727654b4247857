using Newtonsoft.Json;

namespace BWC.In.Car.WebPage.Model;

/// <summary>
/// The request.
/// </summary>
public partial class AddWebPageRequestDto
{
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="addWebPageDataDto">Web page item</param>
    public AddWebPageRequestDto(
        AddWebPageDataDto addWebPageDataDto)
    {
        AddWebPageDataDto = addWebPageDataDto;
    }

    /// <summary>
    /// Gets the web page item information.
    /// </summary>
    [JsonProperty("addWebPageRequest")]
    public AddWebPageDataDto AddWebPageDataDto { get; }
}
