using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using AqsatPlus.Desktop.Config;
using AqsatPlus.Desktop.Core.Storage;
using Newtonsoft.Json;

namespace AqsatPlus.Desktop.Core.Network;

/// <summary>
/// The one HTTP client of the app: JSON in and out, the stored token as a Bearer header, and the
/// server's answer as the payload itself. A non-success answer throws with the raw body as the
/// message: UnauthorizedAccessException for 401, Exception otherwise.
/// </summary>
public class ApiClient
{
    public static ApiClient Instance { get; } = new();

    private readonly HttpClient _http = new() { Timeout = TimeSpan.FromSeconds(AppConfig.TimeoutSeconds) };

    public Task<T?> GetAsync<T>(string url) => SendAsync<T>(HttpMethod.Get, url, null);

    public Task<T?> PostAsync<T>(string url, object body) => SendAsync<T>(HttpMethod.Post, url, body);

    public Task<T?> PutAsync<T>(string url, object body) => SendAsync<T>(HttpMethod.Put, url, body);

    public Task DeleteAsync(string url) => SendAsync<object>(HttpMethod.Delete, url, null);

    private async Task<T?> SendAsync<T>(HttpMethod method, string url, object? body)
    {
        using var request = new HttpRequestMessage(method, url);
        request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        var token = SecureStorage.GetToken();
        if (!string.IsNullOrEmpty(token))
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        if (body is not null)
            request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");

        using var response = await _http.SendAsync(request);
        var text = await response.Content.ReadAsStringAsync();
        if (response.StatusCode == HttpStatusCode.Unauthorized) throw new UnauthorizedAccessException(text);
        if (!response.IsSuccessStatusCode) throw new Exception(text);
        return string.IsNullOrWhiteSpace(text) ? default : JsonConvert.DeserializeObject<T>(text);
    }

    /// <summary>
    /// The message field of a JSON error body such as {"message":"x"}; the raw text when it is not
    /// JSON or has no message.
    /// </summary>
    public static string ExtractMessage(string raw)
    {
        try
        {
            string? m = JsonConvert.DeserializeObject<dynamic>(raw)?.message?.ToString();
            return string.IsNullOrEmpty(m) ? raw : m;
        }
        catch { return raw; }
    }
}
