using Newtonsoft.Json;

namespace AqsatPlus.Desktop.Data.Models;

/// <summary>
/// The user record as read from JSON, with helpers for the display name and role checks.
/// </summary>
public class UserModel
{
    [JsonProperty("id")]
    public int Id { get; set; }

    [JsonProperty("name")]
    public string? Name { get; set; }

    [JsonProperty("username")]
    public string? Username { get; set; }

    [JsonProperty("email")]
    public string? Email { get; set; }

    [JsonProperty("phone")]
    public string? Phone { get; set; }

    /// <summary>
    /// Starts as an empty list, so HasRole works when the JSON has no roles key.
    /// </summary>
    [JsonProperty("roles")]
    public List<string> Roles { get; set; } = new();

    [JsonProperty("avatar_url")]
    public string? AvatarUrl { get; set; }

    [JsonProperty("is_active")]
    public bool IsActive { get; set; }

    // ── خصائص مساعدة ──
    public string DisplayName => Name ?? Username ?? Email ?? Phone ?? "مستخدم";
    /// <summary>
    /// The match is exact and case-sensitive.
    /// </summary>
    public bool HasRole(string role) => Roles.Contains(role);
    /// <summary>
    /// True for either the "admin" or the "owner" role.
    /// </summary>
    public bool IsAdmin => HasRole("admin") || HasRole("owner");
}
