using Newtonsoft.Json;

namespace AqsatPlus.Desktop.Data.Models;

/// <summary>
/// Backend reply to a postal import: the import summary plus its transaction rows that found no
/// match.
/// </summary>
public class PostalImportResponseModel
{
    [JsonProperty("import")]
    public PostalImportRowModel? Import { get; set; }

    [JsonProperty("unmatched_transactions")]
    public List<PostalTransactionRowModel> UnmatchedTransactions { get; set; }
}
