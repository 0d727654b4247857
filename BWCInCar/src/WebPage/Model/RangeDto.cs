using Newtonsoft.Json;

namespace BWC.In.Car.WebPage.Model;

/// <summary>
/// The range.
/// </summary>
public class RangeDto
{
    /// <summary>
    /// Constructor.
    /// </summary>
    public RangeDto() => RangeDataDto = new RangeDataDto(0, int.MaxValue);

    /// <summary>
    /// Gets the range data.
    /// </summary>
    [JsonProperty("range")]
    public RangeDataDto RangeDataDto { get; }
}
