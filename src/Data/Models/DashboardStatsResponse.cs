/*
 * Response shape for dashboard statistics: overall totals plus one entry per month. Each month
 * holds three buckets of the same shape, split by payment type (auto_debit, manual and combined).
 * The nested objects start as new instances, so a response that omits a key still gives a non-null
 * object with zero values. GuarantorItemModel also lives here as a plain guarantor record.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace AqsatPlus.Desktop.Data.Models;

public class DashboardStatsResponse
{
    [JsonProperty("totals")] public DashboardTotalsModel Totals { get; set; } = new();
    /// <summary>
    /// An empty list when "months" is absent, so callers can loop without a null check.
    /// </summary>
    [JsonProperty("months")] public List<DashboardMonthModel> Months { get; set; } = new();
}

public class DashboardTotalsModel
{
    [JsonProperty("contracts_count")] public int ContractsCount { get; set; }
    [JsonProperty("total_sales")] public decimal TotalSales { get; set; }
    [JsonProperty("total_paid")] public decimal TotalPaid { get; set; }
    [JsonProperty("total_remaining")] public decimal TotalRemaining { get; set; }
    [JsonProperty("total_profit")] public decimal TotalProfit { get; set; }
}

public class DashboardMonthModel
{
    /// <summary>
    /// Month and year come as separate integers rather than as a date.
    /// </summary>
    [JsonProperty("month")] public int Month { get; set; }
    [JsonProperty("year")] public int Year { get; set; }
    [JsonProperty("auto_debit")] public DashboardBucketModel AutoDebit { get; set; } = new();
    [JsonProperty("manual")] public DashboardBucketModel Manual { get; set; } = new();
    /// <summary>
    /// Held as its own bucket from the JSON; nothing here computes it from the other two.
    /// </summary>
    [JsonProperty("combined")] public DashboardBucketModel Combined { get; set; } = new();
}

public class DashboardBucketModel
{
    [JsonProperty("count")] public int Count { get; set; }
    [JsonProperty("total_sales")] public decimal TotalSales { get; set; }
    [JsonProperty("paid")] public decimal Paid { get; set; }
    [JsonProperty("remaining")] public decimal Remaining { get; set; }
    [JsonProperty("profit")] public decimal Profit { get; set; }
}

public class GuarantorItemModel
{
    [JsonProperty("id")] public int Id { get; set; }
    /// <summary>
    /// Nullable: a guarantor record may carry no customer id.
    /// </summary>
    [JsonProperty("customer_id")] public int? CustomerId { get; set; }
    [JsonProperty("name")] public string Name { get; set; } = "";
    [JsonProperty("phone")] public string Phone { get; set; } = "";
    [JsonProperty("national_id")] public string? NationalId { get; set; }
    [JsonProperty("address")] public string? Address { get; set; }

    /// <summary>
    /// Display text is name, a dash, then phone, in the same form as the customer's.
    /// </summary>
    public override string ToString() => $"{Name} — {Phone}";
}
