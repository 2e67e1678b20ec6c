using Newtonsoft.Json;

namespace AqsatPlus.Desktop.Data.Models;

/// <summary>
/// A tenant entry as read from JSON, with its subscription state and block flag. The dates are kept
/// as strings and are never parsed. The computed properties turn status, block flag and block
/// reason into badge text and a color.
/// </summary>
public class TenantItemModel
{
    [JsonProperty("owner_id")]
    public int? OwnerId { get; set; }

    [JsonProperty("tenant_id")]
    public int TenantId { get; set; }

    [JsonProperty("tenant_name")]
    public string? TenantName { get; set; }

    [JsonProperty("activation_key")]
    public string? ActivationKey { get; set; }

    [JsonProperty("status")]
    public string? Status { get; set; }

    [JsonProperty("trial_ends_at")]
    public string? TrialEndsAt { get; set; }

    [JsonProperty("subscription_ends_at")]
    public string? SubscriptionEndsAt { get; set; }

    [JsonProperty("company_address")]
    public string? CompanyAddress { get; set; }

    [JsonProperty("company_phone")]
    public string? CompanyPhone { get; set; }

    [JsonProperty("blocked")]
    public bool Blocked { get; set; }

    [JsonProperty("block_reason")]
    public string? BlockReason { get; set; }

    // ── خصائص مساعدة للعرض ──
    public bool CanEnter => !Blocked;

    /// <summary>
    /// The arms are checked in order. "active" and "trial" apply only when the tenant is not
    /// blocked. After them, the block reason decides. Then any other blocked tenant shows as
    /// blocked, and the last arm falls back to the raw status. For example, Status "active" with
    /// Blocked true and BlockReason "expired" gives the expired badge. Trial text appends the first
    /// ten characters of TrialEndsAt.
    /// </summary>
    public string StatusBadgeText => (Status, Blocked, BlockReason) switch
    {
        ("active", false, _) => "🟢 نشط",
        ("trial", false, _) => "🟡 تجريبي" + (TrialEndsAt == null ? "" : " — ينتهي في " + TrialEndsAt[..10]),
        (_, _, "suspended") => "🔴 معلّق",
        (_, _, "expired") => "⛔ منتهي",
        (_, _, "trial_expired") => "⛔ انتهت التجربة",
        (_, true, _) => "⛔ محجوب",
        _ => Status ?? "—",
    };

    /// <summary>
    /// Only three cases get their own color. Every other case, including the expired reasons, gets
    /// the default.
    /// </summary>
    public string StatusBadgeColor => (Status, Blocked, BlockReason) switch
    {
        ("active", false, _) => "#00C875",
        ("trial", false, _) => "#FFA400",
        (_, _, "suspended") => "#F13C5E",
        _ => "#6E7591",
    };
}
