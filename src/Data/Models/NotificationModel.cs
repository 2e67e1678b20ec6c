/*
 * A notification as received: a string id, a channel, optional Arabic title and body, and a
 * free-form JSON payload.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AqsatPlus.Desktop.Data.Models;

public class NotificationModel
{
    [JsonProperty("id")] public string Id { get; set; } = "";
    [JsonProperty("channel")] public string Channel { get; set; } = "database";
    [JsonProperty("title_ar")] public string? TitleAr { get; set; }
    [JsonProperty("body_ar")] public string? BodyAr { get; set; }
    [JsonProperty("data")] public JObject? Data { get; set; }
    /// <summary>
    /// Kept as raw text and never parsed as a date here.
    /// </summary>
    [JsonProperty("read_at")] public string? ReadAt { get; set; }

    /// <summary>
    /// Read state rests only on whether a read_at value is present.
    /// </summary>
    public bool IsRead => ReadAt != null;
}
