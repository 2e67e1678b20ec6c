/*
 * Count and total amount for one group of overdue items, read from JSON.
 */
using Newtonsoft.Json;

namespace AqsatPlus.Desktop.Data.Models;

public class OverdueBucketModel
{
    [JsonProperty("count")]
    public int Count { get; set; }

    [JsonProperty("amount")]
    public decimal Amount { get; set; }
}
