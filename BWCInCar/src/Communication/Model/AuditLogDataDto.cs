using Newtonsoft.Json;

namespace BWC.In.Car.Communication.Model;

/// <summary>
/// Dto for sending log data for auditing.
/// </summary>
public partial class AuditLogDataDto
{
    /// <summary>
    /// Gets or sets pluginId.
    /// </summary>

    [JsonProperty("pluginId")]
    public string? PluginId { get; set; }

    /// <summary>
    /// Gets or sets occurrenceTime.
    /// </summary>
    [JsonProperty("occurrenceTime")]
    public string? OccurrenceTime { get; set; }

    /// <summary>
    /// Gets or sets message.
    /// </summary>
    [JsonProperty("message")]
    public string? Message { get; set; }

    /// <summary>
    /// Gets or sets userToken.
    /// </summary>
    [JsonProperty("userToken")]
    public string? UserToken { get; set; }
}
