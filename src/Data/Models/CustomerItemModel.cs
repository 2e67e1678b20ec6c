/*
 * Customer records as read from JSON, with a nested stats block that may be absent. Most contact
 * and identity fields are nullable, while the name and phone strings default to empty so the
 * computed properties can use them without null checks. CustomerItemModel derives display text: an
 * initial, a combined French name and a "name — phone" string. CustomerStatsModel turns the
 * contract count and the list of payment-method codes into flags.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace AqsatPlus.Desktop.Data.Models;

public class CustomerItemModel
{
    [JsonProperty("id")] public int Id { get; set; }
    [JsonProperty("name_ar")] public string NameAr { get; set; } = "";
    [JsonProperty("first_name_fr")] public string FirstNameFr { get; set; } = "";
    [JsonProperty("last_name_fr")] public string LastNameFr { get; set; } = "";
    [JsonProperty("phone")] public string Phone { get; set; } = "";
    [JsonProperty("phone_2")] public string? Phone2 { get; set; }
    [JsonProperty("address")] public string? Address { get; set; }
    [JsonProperty("national_id")] public string? NationalId { get; set; }
    [JsonProperty("id_card_type")] public string? IdCardType { get; set; }
    [JsonProperty("id_card_issue_date")] public DateTime? IdCardIssueDate { get; set; }
    [JsonProperty("id_card_issue_place")] public string? IdCardIssuePlace { get; set; }
    [JsonProperty("profession")] public string? Profession { get; set; }
    [JsonProperty("ccp_account")] public string? CcpAccount { get; set; }
    [JsonProperty("ccp_key")] public string? CcpKey { get; set; }
    [JsonProperty("notes")] public string? Notes { get; set; }
    [JsonProperty("photo_url")] public string? PhotoUrl { get; set; }
    [JsonProperty("national_id_photo_url")] public string? NationalIdPhotoUrl { get; set; }
    [JsonProperty("stats")] public CustomerStatsModel? Stats { get; set; }

    /// <summary>
    /// Takes the first UTF-16 character of the Arabic name, or a question-mark placeholder when the
    /// name is empty.
    /// </summary>
    public string Initial => NameAr.Length > 0 ? NameAr.Substring(0, 1) : "؟";
    /// <summary>
    /// Trim drops the joining space when either part is empty, so first "" and last "Ali" give
    /// "Ali", not " Ali".
    /// </summary>
    public string FullNameFr => (FirstNameFr + " " + LastNameFr).Trim();
    /// <summary>
    /// Text form joins name and phone, e.g. a customer with phone "0550" shows as the name, a dash,
    /// then "0550".
    /// </summary>
    public override string ToString() => $"{NameAr} — {Phone}";
}
public class CustomerStatsModel
{
    [JsonProperty("contracts_count")] public int ContractsCount { get; set; }
    [JsonProperty("all_completed")] public bool AllCompleted { get; set; }
    [JsonProperty("total_debt")] public decimal TotalDebt { get; set; }
    [JsonProperty("total_collected")] public decimal TotalCollected { get; set; }
    [JsonProperty("remaining")] public decimal Remaining { get; set; }
    [JsonProperty("has_overdue")] public bool HasOverdue { get; set; }
    [JsonProperty("next_debit_date")] public DateTime? NextDebitDate { get; set; }
    /// <summary>
    /// Defaults to an empty list, so the Has* checks below give false when the key is absent.
    /// </summary>
    [JsonProperty("payment_methods")] public List<string> PaymentMethods { get; set; } = new();

    /// <summary>
    /// Needs at least one contract that is not completed; zero contracts gives false whatever
    /// AllCompleted says.
    /// </summary>
    public bool HasActiveContracts => ContractsCount > 0 && !AllCompleted;
    /// <summary>
    /// Exact, case-sensitive match on the code; HasManual and HasAutoDebit can both be true at
    /// once.
    /// </summary>
    public bool HasManual => PaymentMethods.Contains("manual");
    public bool HasAutoDebit => PaymentMethods.Contains("auto_debit");
}
