/*
 * Asks the backend whether a newer release exists and downloads an installer file to disk.
 * CheckAsync sends the running assembly's version, in Major.Minor.Build form, through ApiClient
 * and maps the JSON reply onto AppUpdateCheckResult. DownloadWithProgressAsync streams a URL to a
 * file in chunks and reports the fraction done. The two methods share no state.
 */
using System.Net.Http;
using System.Reflection;
using AqsatPlus.Desktop.Core.Network;
using Newtonsoft.Json;

namespace AqsatPlus.Desktop.Core.Update;

/// <summary>
/// Backend update check result:
/// { update_available, latest_version, force_update, changelog_ar, download_url }
/// </summary>
public class AppUpdateCheckResult
{
    [JsonProperty("update_available")]
    public bool UpdateAvailable { get; set; }

    [JsonProperty("latest_version")]
    public string? LatestVersion { get; set; }

    [JsonProperty("force_update")]
    public bool ForceUpdate { get; set; }

    [JsonProperty("changelog_ar")]
    public string? ChangelogAr { get; set; }

    [JsonProperty("download_url")]
    public string? DownloadUrl { get; set; }
}

public static class AppUpdateChecker
{
    /// <summary>Current assembly version.</summary>
    public static string CurrentVersion
    {
        get
        {
            var v = Assembly.GetExecutingAssembly().GetName().Version;
            return v is not null ? $"{v.Major}.{v.Minor}.{v.Build}" : "0.0.0";
        }
    }

    /// <summary>
    /// Check the backend for updates.
    /// </summary>
    public static async Task<AppUpdateCheckResult?> CheckAsync()
    {
        // A null result means the check itself failed. A reply with UpdateAvailable false means
        // the backend reported no update.
        try
        {
            return await ApiClient.Instance.GetAsync<AppUpdateCheckResult>(
                ApiEndpoints.CheckVersion(CurrentVersion));
        }
        catch (Exception)
        {
            // Silently ignore — non-critical path
            return null;
        }
    }

    /// <summary>
    /// Download the installer from a URL with progress reporting.
    /// Returns total bytes downloaded.
    /// </summary>
    public static async Task<long> DownloadWithProgressAsync(
        string url,
        string destPath,
        IProgress<double>? progress,
        CancellationToken ct = default)
    {
        // The client is created for this download only and is disposed when the method returns.
        using var http = new HttpClient { Timeout = TimeSpan.FromMinutes(15) };

        // With ResponseHeadersRead the call returns once the headers arrive, so the body is
        // streamed to disk rather than buffered in memory.
        using var response = await http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, ct);
        // A non-success status throws here, before the destination file is created.
        response.EnsureSuccessStatusCode();

        // This is null when the server sends no Content-Length header; in that case progress is
        // never reported.
        var totalBytes = response.Content.Headers.ContentLength;
        await using var httpStream = await response.Content.ReadAsStreamAsync(ct);
        // FileMode.Create overwrites any existing file at destPath.
        await using var fileStream = new FileStream(destPath, FileMode.Create, FileAccess.Write, FileShare.None);

        var buffer = new byte[81920]; // 80 KB chunks
        long totalRead = 0;
        int read;

        while ((read = await httpStream.ReadAsync(buffer, ct)) > 0)
        {
            await fileStream.WriteAsync(buffer.AsMemory(0, read), ct);
            totalRead += read;

            // Progress is a fraction from 0 to 1, not a percentage: 40960 bytes read of 163840
            // reports 0.25.
            if (totalBytes.HasValue && totalBytes.Value > 0)
                progress?.Report((double)totalRead / totalBytes.Value);
        }

        return totalRead;
    }
}
