using Newtonsoft.Json;

namespace AqsatPlus.Desktop.Data.Models;

/// <summary>
/// A user list entry from JSON, with display helpers for the role label, initial and avatar.
/// </summary>
public class UserItemModel
{
    [JsonProperty("id")]
    public int Id { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; } = "";

    [JsonProperty("username")]
    public string Username { get; set; } = "";

    [JsonProperty("role")]
    public string? Role { get; set; }

    [JsonProperty("avatar")]
    public string? Avatar { get; set; }

    [JsonProperty("avatar_url")]
    public string? AvatarUrl { get; set; }

    /// <summary>
    /// Defaults to true when the JSON omits it.
    /// </summary>
    [JsonProperty("is_active")]
    public bool IsActive { get; set; } = true;

    // ── خصائص مساعدة ──
    public string RoleLabelAr => Role switch
    {
        "owner" => "صاحب المحل",
        "manager" => "مدير",
        "seller" => "بائع",
        "technician" => "تقني",
        "supplier" => "مورّد",
        "customer" => "عميل",
        "guest" => "زائر",
        _ => Role ?? "—"
    };

    /// <summary>
    /// The first character of the name, or "؟" when the name is empty.
    /// </summary>
    public string Initial => Name.Length > 0 ? Name[..1] : "؟";
    /// <summary>
    /// Avatar wins when both fields are set.
    /// </summary>
    public string? AvatarUrlResolved => Avatar ?? AvatarUrl;
}
