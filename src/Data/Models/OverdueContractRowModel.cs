/*
 * One contract's overdue summary as read from backend JSON. It carries contract and customer
 * identity, the installment size, how many installments are overdue and their total, and the
 * earliest overdue date.
 */
using Newtonsoft.Json;

namespace AqsatPlus.Desktop.Data.Models;

public class OverdueContractRowModel
{
    [JsonProperty("contract_id")]
    public int ContractId { get; set; }

    [JsonProperty("contract_number")]
    public string ContractNumber { get; set; } = "";

    [JsonProperty("customer_id")]
    public int CustomerId { get; set; }

    [JsonProperty("customer_name")]
    public string CustomerName { get; set; } = "";

    [JsonProperty("customer_phone")]
    public string CustomerPhone { get; set; } = "";

    [JsonProperty("installment_amount")]
    public decimal InstallmentAmount { get; set; }

    [JsonProperty("overdue_count")]
    public int OverdueCount { get; set; }

    [JsonProperty("overdue_amount")]
    public decimal OverdueAmount { get; set; }

    /// <summary>
    /// Stays "manual" when the JSON omits the field.
    /// </summary>
    [JsonProperty("payment_method")]
    public string PaymentMethod { get; set; } = "manual";

    [JsonProperty("earliest_overdue_date")]
    public DateTime EarliestOverdueDate { get; set; }

    /// <summary>
    /// Nullable; it stays null when the reply has no tracking link.
    /// </summary>
    [JsonProperty("tracking_url")]
    public string? TrackingUrl { get; set; }
}
