/*
 * Overdue report response: three lists of contract rows (overdue, due today and critical alerts)
 * plus a summary. The summary holds one bucket per group and splits overdue into manual and
 * auto-debit buckets. Every member starts as a new instance, so a key left out of the JSON still
 * gives an empty list or an empty bucket.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace AqsatPlus.Desktop.Data.Models;

public class OverdueReportModel
{
    [JsonProperty("overdue")] public List<OverdueContractRowModel> Overdue { get; set; } = new();
    [JsonProperty("due_today")] public List<OverdueContractRowModel> DueToday { get; set; } = new();
    [JsonProperty("critical_alerts")] public List<OverdueContractRowModel> CriticalAlerts { get; set; } = new();
    [JsonProperty("summary")] public OverdueSummaryModel Summary { get; set; } = new();
}

public class OverdueSummaryModel
{
    /// <summary>
    /// Overdue is split by payment type here, while due-today and critical alerts each get a single
    /// bucket.
    /// </summary>
    [JsonProperty("overdue_manual")] public OverdueBucketModel OverdueManual { get; set; } = new();
    [JsonProperty("overdue_auto_debit")] public OverdueBucketModel OverdueAutoDebit { get; set; } = new();
    [JsonProperty("due_today")] public OverdueBucketModel DueToday { get; set; } = new();
    [JsonProperty("critical_alerts")] public OverdueBucketModel CriticalAlerts { get; set; } = new();
}
