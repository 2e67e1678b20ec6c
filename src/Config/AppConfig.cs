/*
 * Central static settings that pick the Dev or Prod environment from the DEV_SERVER_URL variable
 * and derive the API, download and Velopack update URLs from it, alongside local data paths and
 * numeric limits. The URL properties are recomputed on every read, so they follow any later change
 * to CurrentEnvironment or to the variable.
 */
namespace AqsatPlus.Desktop.Config;

/// <summary>
/// إعدادات ثابتة للتطبيق — تحدد البيئة (Dev/Prod) نفسها.
/// BaseUrl + DownloadUrl + VelopackUpdateUrl يُبنون من CurrentEnvironment.
/// </summary>
public static class AppConfig
{
    /// <summary>
    /// Evaluated once at type initialization; because it is a public mutable field, assigning it
    /// later redirects BaseUrl, DownloadUrl and VelopackUpdateUrl on their next read.
    /// </summary>
    public static AppEnvironment CurrentEnvironment =
        Environment.GetEnvironmentVariable("DEV_SERVER_URL") is null ? AppEnvironment.Prod : AppEnvironment.Dev;

    /// <summary>
    /// The Dev server's root; the DEV_SERVER_URL environment variable, read on each access,
    /// replaces the LAN address.
    /// </summary>
    private static string DevServer => Environment.GetEnvironmentVariable("DEV_SERVER_URL") ?? "http://192.168.1.60:8004";

    // --- URLs ---
    public static string BaseUrl => CurrentEnvironment switch
    {
        AppEnvironment.Dev  => $"{DevServer}/api",
        AppEnvironment.Prod => "https://app-server.example/api",
        _                   => throw new ArgumentOutOfRangeException()
    };

    /// <summary>
    /// With DEV_SERVER_URL set to a root X this gives X/download; the default arm is reached only
    /// by an enum value outside Dev and Prod.
    /// </summary>
    public static string DownloadUrl => CurrentEnvironment switch
    {
        AppEnvironment.Dev  => $"{DevServer}/download",
        AppEnvironment.Prod => "https://app-server.example/download",
        _                   => throw new ArgumentOutOfRangeException()
    };

    /// <summary>Token expiry in days</summary>
    public static int TokenExpiryDays = 30;

    public static bool IsDev => CurrentEnvironment == AppEnvironment.Dev;
    public static bool IsProd => CurrentEnvironment == AppEnvironment.Prod;

    // --- Computed Paths ---
    public static string AppDataPath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "AqsatPlus");

    /// <summary>
    /// Unlike the logs and database paths, the default backup folder sits under the application's
    /// install directory rather than the roaming AppData folder.
    /// </summary>
    public static string DefaultBackupPath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Backups");
    public static string LogsPath => Path.Combine(AppDataPath, "Logs");
    public static string DatabasePath => Path.Combine(AppDataPath, "aqsatplus.db");

    // --- Velopack ---
    public static string VelopackUpdateUrl => CurrentEnvironment switch
    {
        AppEnvironment.Dev  => $"{DevServer}/releases/desktop/",
        AppEnvironment.Prod => "https://app-server.example/releases/desktop/",
        _                   => throw new ArgumentOutOfRangeException()
    };

    // --- Constants ---
    public static int MaxImageSizeKB = 60;
    public static int PaginationLimit = 20;
    public static int TimeoutSeconds = 30;
    public static int DeleteCooldownSeconds = 5;
    public static int EditCooldownSeconds = 10;
    public static int SnackbarDurationSeconds = 3;
}
