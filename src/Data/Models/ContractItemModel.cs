using Newtonsoft.Json;

namespace AqsatPlus.Desktop.Data.Models;

/// <summary>
/// A contract as the server sends it; the lists stay empty unless the answer carries them (the
/// single contract does).
/// </summary>
public class ContractItemModel
{
    [JsonProperty("id")] public int Id { get; set; }
    [JsonProperty("contract_number")] public string ContractNumber { get; set; } = "";
    [JsonProperty("customer_id")] public int CustomerId { get; set; }
    [JsonProperty("product_name")] public string? ProductName { get; set; }
    [JsonProperty("total_amount")] public decimal TotalAmount { get; set; }
    [JsonProperty("paid_amount")] public decimal PaidAmount { get; set; }
    [JsonProperty("remaining_amount")] public decimal RemainingAmount { get; set; }
    [JsonProperty("installment_amount")] public decimal InstallmentAmount { get; set; }
    [JsonProperty("installments_count")] public int InstallmentsCount { get; set; }
    [JsonProperty("payment_method")] public string? PaymentMethod { get; set; }
    [JsonProperty("status")] public string? Status { get; set; }
    [JsonProperty("start_date")] public DateTime? StartDate { get; set; }
    [JsonProperty("installments")] public List<InstallmentRowModel> Installments { get; set; } = new();
    [JsonProperty("payments")] public List<PaymentRowModel> Payments { get; set; } = new();
    [JsonProperty("mandates")] public List<MandateRowModel> Mandates { get; set; } = new();
}
