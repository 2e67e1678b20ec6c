/*
 * One postal transaction as read from JSON. It holds the raw account and name, the amount, codes,
 * date, classification and match state. Two computed properties turn the classification into an
 * Arabic label and a hex color for display. Two small nested models carry the contract number of
 * the linked mandate.
 */
using Newtonsoft.Json;

namespace AqsatPlus.Desktop.Data.Models;

public class PostalTransactionRowModel
{
    [JsonProperty("id")]
    public int Id { get; set; }

    [JsonProperty("customer_account_raw")]
    public string CustomerAccountRaw { get; set; } = "";

    [JsonProperty("customer_name_raw")]
    public string CustomerNameRaw { get; set; } = "";

    [JsonProperty("amount")]
    public decimal Amount { get; set; }

    [JsonProperty("code")]
    public string Code { get; set; } = "";

    [JsonProperty("reference_code")]
    public string ReferenceCode { get; set; } = "";

    [JsonProperty("transaction_date")]
    public DateTime TransactionDate { get; set; }

    [JsonProperty("classification")]
    public string Classification { get; set; } = "";

    /// <summary>
    /// Stays "unmatched" when the JSON omits it.
    /// </summary>
    [JsonProperty("status")]
    public string Status { get; set; } = "unmatched";

    /// <summary>
    /// Null while the transaction is linked to no payment.
    /// </summary>
    [JsonProperty("matched_payment_id")]
    public int? MatchedPaymentId { get; set; }

    [JsonProperty("mandate")]
    public MandateWithContractModel? Mandate { get; set; }

    /// <summary>
    /// Any classification other than the three known ones falls through and is shown as its raw
    /// string.
    /// </summary>
    public string ClassificationLabelAr => Classification switch
    {
        "paid_on_time" => "نجح بالموعد",
        "paid_late" => "نجح متأخر",
        "failed" => "فشل",
        _ => Classification
    };

    /// <summary>
    /// Any classification other than the three known ones gets the last, default color.
    /// </summary>
    public string ClassificationColor => Classification switch
    {
        "paid_on_time" => "#00C875",
        "paid_late" => "#FFA400",
        "failed" => "#F13C5E",
        _ => "#6E7591"
    };
}

public class MandateWithContractModel
{
    [JsonProperty("contract")]
    public ContractRefModel? Contract { get; set; }
}

public class ContractRefModel
{
    [JsonProperty("contract_number")]
    public string ContractNumber { get; set; } = "";
}
