using Newtonsoft.Json;

namespace AqsatPlus.Desktop.Data.Models;

/// <summary>
/// Counters for one imported postal file, read from JSON.
/// </summary>
public class PostalImportRowModel
{
    [JsonProperty("id")]
    public int Id { get; set; }

    [JsonProperty("file_name")]
    public string FileName { get; set; } = "";

    /// <summary>
    /// Nullable, so a missing timestamp stays null instead of becoming DateTime.MinValue.
    /// </summary>
    [JsonProperty("imported_at")]
    public DateTime? ImportedAt { get; set; }

    [JsonProperty("total_rows")]
    public int TotalRows { get; set; }

    [JsonProperty("matched_rows")]
    public int MatchedRows { get; set; }

    [JsonProperty("unmatched_rows")]
    public int UnmatchedRows { get; set; }

    /// <summary>
    /// Duplicate and malformed rows are counted separately from matched and unmatched rows.
    /// </summary>
    [JsonProperty("duplicate_rows")]
    public int DuplicateRows { get; set; }

    [JsonProperty("malformed_rows")]
    public int MalformedRows { get; set; }
}
