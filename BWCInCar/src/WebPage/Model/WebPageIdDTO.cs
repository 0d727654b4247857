using Newtonsoft.Json;

namespace BWC.In.Car.WebPage.Model;

/// <summary>
/// The web page identifier
/// </summary>
public class WebPageIdDto
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="id">Identifier for the web page.</param>
    public WebPageIdDto(string id) => Id = id;

    /// <summary>
    /// Gets Identifier for the web page.
    /// Per use-case, always the same for both cameras/settings.
    /// </summary>
    public string Id { get; }
}
