/*
 * Data carriers for one contract's rows (installments, payments and direct-debit mandates), filled
 * by Newtonsoft.Json from snake_case keys named in each JsonProperty. Each class stands alone with
 * no shared state. Read-only computed properties turn the raw status and source codes into Arabic
 * display text and yes/no flags for the UI.
 */
using Avalonia.Media;
using Newtonsoft.Json;
using System;

namespace AqsatPlus.Desktop.Data.Models;


public class InstallmentRowModel
{
    [JsonProperty("id")] public int Id { get; set; }
    [JsonProperty("installment_number")] public int InstallmentNumber { get; set; }
    [JsonProperty("due_date")] public DateTime DueDate { get; set; }
    [JsonProperty("amount")] public decimal Amount { get; set; }
    /// <summary>
    /// Nullable, so an absent or null "paid_amount" stays null rather than becoming zero.
    /// </summary>
    [JsonProperty("paid_amount")] public decimal? PaidAmount { get; set; }
    [JsonProperty("paid_at")] public DateTime? PaidAt { get; set; }
    [JsonProperty("status")] public string Status { get; set; } = "pending";

    /// <summary>
    /// Maps each known status code to its Arabic label; any other code falls through and is shown
    /// as the raw code itself.
    /// </summary>
    public string StatusLabelAr => Status switch
    {
        "pending" => "لم يستحق بعد",
        "paid" => "مدفوع",
        "paid_late" => "مدفوع متأخر",
        "partially_paid" => "مدفوع جزئياً",
        "overdue" => "متأخر",
        _ => Status
    };

    /// <summary>
    /// Only "paid" and "paid_late" count as settled, so "partially_paid" and "overdue" both give
    /// false.
    /// </summary>
    public bool IsSettled => Status == "paid" || Status == "paid_late";
}

public class PaymentRowModel
{
    [JsonProperty("id")] public int Id { get; set; }
    [JsonProperty("installment_id")] public int? InstallmentId { get; set; }
    [JsonProperty("amount")] public decimal Amount { get; set; }
    [JsonProperty("payment_date")] public DateTime PaymentDate { get; set; }
    [JsonProperty("batch_id")] public string BatchId { get; set; } = "";
    [JsonProperty("payment_method")] public string PaymentMethod { get; set; } = "cash";
    [JsonProperty("source")] public string Source { get; set; } = "manual";

    /// <summary>
    /// Only "postal_import" gets its own label; every other source, including unknown codes, shows
    /// the manual label even where IsManual is false.
    /// </summary>
    public string SourceLabelAr => Source == "postal_import" ? "استيراد بريد" : "يدوي";
    public bool IsManual => Source == "manual";
}

public class MandateRowModel
{
    [JsonProperty("id")] public int Id { get; set; }
    [JsonProperty("reference_code")] public string ReferenceCode { get; set; } = "";
    [JsonProperty("split_index")] public int SplitIndex { get; set; }
    [JsonProperty("monthly_amount")] public decimal MonthlyAmount { get; set; }
    [JsonProperty("status")] public string Status { get; set; } = "active";
}
