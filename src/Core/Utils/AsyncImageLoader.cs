using Avalonia.Media.Imaging;

namespace AqsatPlus.Desktop.Core.Utils;

/// <summary>
/// محمّل صور غير متزامن.
/// </summary>
public static class AsyncImageLoader
{
    /// <summary>
    /// One client is shared by all loads, and each request times out after 15 seconds.
    /// </summary>
    private static readonly HttpClient _http = new()
    {
        Timeout = TimeSpan.FromSeconds(15)
    };

    /// <summary>يُحمّل صورة من URL ويُعيد Bitmap (async).</summary>
    public static async Task<Bitmap?> LoadAsync(string? url)
    {
        if (string.IsNullOrWhiteSpace(url)) return null;

        // A download, decode or timeout failure yields null, the same as an empty url.
        try
        {
            var data = await _http.GetByteArrayAsync(url);
            using var stream = new MemoryStream(data);
            return new Bitmap(stream);
        }
        catch
        {
            return null;
        }
    }
}
