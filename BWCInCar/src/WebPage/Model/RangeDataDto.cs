using Newtonsoft.Json;

namespace BWC.In.Car.WebPage.Model;

/// <summary>
/// The range info.
/// </summary>
public class RangeDataDto
{
    /// <summary>
    /// Constructor.
    /// </summary>
    public RangeDataDto(int startIndex, int numberOfElements)
    {
        StartIndex = startIndex;
        NumberOfElements = numberOfElements;
    }

    /// <summary>
    /// Gets the range start index.
    /// </summary>
    [JsonProperty("startIndex")]
    public int StartIndex { get; }

    /// <summary>
    /// Gets the amount to retrieve.
    /// </summary>
    [JsonProperty("numberOfelements")]
    public int NumberOfElements { get; }
}
