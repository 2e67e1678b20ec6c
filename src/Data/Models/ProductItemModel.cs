/*
 * A catalog product as read from JSON, with a display string for plain-text lists.
 */
using Newtonsoft.Json;

namespace AqsatPlus.Desktop.Data.Models;

public class ProductItemModel
{
    [JsonProperty("id")] public int Id { get; set; }
    [JsonProperty("name")] public string Name { get; set; } = "";
    [JsonProperty("category")] public string? Category { get; set; }
    [JsonProperty("price_cash")] public decimal PriceCash { get; set; }
    /// <summary>
    /// Null when the reply has no cost.
    /// </summary>
    [JsonProperty("cost_price")] public decimal? CostPrice { get; set; }
    [JsonProperty("barcode")] public string? Barcode { get; set; }
    [JsonProperty("stock_quantity")] public int StockQuantity { get; set; }
    /// <summary>
    /// Defaults to true when the JSON omits it.
    /// </summary>
    [JsonProperty("is_active")] public bool IsActive { get; set; } = true;

    /// <summary>
    /// N0 rounds to whole numbers with thousands separators in the current culture: in en-US,
    /// 12500.6 shows as "12,501".
    /// </summary>
    public override string ToString() =>
        $"{Name} — {PriceCash:N0} دج";
}
