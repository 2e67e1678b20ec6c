using Newtonsoft.Json;

namespace AqsatPlus.Desktop.Data.Models;

/// <summary>
/// One key/value setting read from JSON, with helpers that read the string value as a bool or an
/// int.
/// </summary>
public class SettingModel
{
    [JsonProperty("key")]
    public string Key { get; set; } = "";

    [JsonProperty("value")]
    public string? Value { get; set; }

    [JsonProperty("type")]
    public string Type { get; set; } = "string";

    [JsonProperty("group")]
    public string? Group { get; set; }

    [JsonProperty("display_name_ar")]
    public string? DisplayNameAr { get; set; }

    /// <summary>
    /// The match is exact and case-sensitive: "1" and "true" give true, while "True", "yes" or null
    /// give false.
    /// </summary>
    public bool AsBool => Value == "1" || Value == "true";
    /// <summary>
    /// Null, empty or non-numeric values give 0.
    /// </summary>
    public int AsInt => int.TryParse(Value, out var v) ? v : 0;
}
