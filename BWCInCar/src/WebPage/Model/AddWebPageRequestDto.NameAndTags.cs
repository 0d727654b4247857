/*
 * Adds a name and tags to the web page request, plus an IsTracking flag that System.Text.Json
 * never serializes.
 */
using System.Text.Json.Serialization;

namespace BWC.In.Car.WebPage.Model
{
    public partial class AddWebPageRequestDto
    {
        public string Name { get; set; }
        public List<string> Tags { get; set; }
        [JsonIgnore]
        public bool IsTracking { get; set; }
    }
}
