/*
 * Provides the infrastructure every test class shares: the program's App runs headlessly with its
 * config in a new temp folder, and the stub ApiServer runs as a child process. The UI helpers pump
 * the dispatcher, find controls by name and click buttons. Parallel test runs are turned off
 * because environment variables, AppConfig, SecureStorage and TestApp.Opened are process-wide and
 * tests change them. UI.Reset and UI.SignIn restore that shared state to a known starting point.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using AqsatPlus.Desktop;
using AqsatPlus.Desktop.Config;
using AqsatPlus.Desktop.Core.Network;
using AqsatPlus.Desktop.Core.Storage;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: AvaloniaTestApplication(typeof(Desktop.Tests.TestApp))]
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Desktop.Tests;

/// <summary>The program's own App, headless, with its storage in a fresh folder and the server stand-in behind it.</summary>
public static class TestApp
{
    /// <summary>
    /// Holds every window that raised WindowOpenedEvent, in order, both visible and closed, until
    /// Reset clears the list; the helpers pick the last visible match.
    /// </summary>
    public static readonly List<Window> Opened = [];
    /// <summary>
    /// This lifetime is never started, and OnExplicitShutdown keeps closing windows from ending the
    /// app.
    /// </summary>
    public static readonly ClassicDesktopStyleApplicationLifetime Lifetime = new() { ShutdownMode = ShutdownMode.OnExplicitShutdown };

    public static AppBuilder BuildAvaloniaApp()
    {
        // Points XDG_CONFIG_HOME at a new temp folder before the app is built, so any storage that
        // follows this variable starts empty on each run.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateTempSubdirectory("desktop-tests").FullName);
        // Reading Stub.Default here starts the default server process before any test runs.
        Stub.UseServer(Stub.Default.Url);
        // A class handler sees every Window, including the windows the app opens by itself.
        Window.WindowOpenedEvent.AddClassHandler<Window>((w, _) => Opened.Add(w));
        return AppBuilder.Configure<HostedApp>().UseSkia().UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false });
    }
}

/// <summary>The program's App under a desktop lifetime that is never started, as App and ErrorHandler see it.</summary>
public class HostedApp : App
{
    public override void RegisterServices()
    {
        // The lifetime is assigned before base.RegisterServices, so code running there already
        // sees the desktop lifetime.
        ApplicationLifetime = TestApp.Lifetime;
        base.RegisterServices();
    }
}

/// <summary>The server stand-in as a child process on a free loopback port; its printed lines are kept.</summary>
public sealed class Stub
{
    /// <summary>
    /// Lazy makes only one default server process start, on first use.
    /// </summary>
    private static readonly Lazy<Stub> _default = new(() => new Stub());
    public static Stub Default => _default.Value;
    public readonly string Url;
    public readonly ConcurrentQueue<string> Output = new();

    public Stub(params string[] args)
    {
        // Binding to port 0 lets the OS choose a free port, and the listener is then stopped so
        // the server process can bind that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
        listener.Stop();
        var baseDir = new DirectoryInfo(AppContext.BaseDirectory);
        var root = baseDir;
        while (!Directory.Exists(Path.Combine(root.FullName, "stubs"))) root = root.Parent!;
        // baseDir.Parent.Name is the folder above the output directory, such as Debug in
        // bin/Debug/net10.0/, so the stub is taken from the matching build configuration.
        var dll = Path.Combine(root.FullName, "stubs", "ApiServer", "bin", baseDir.Parent!.Name, "net10.0", "ApiServer.dll");
        // Any extra arguments are appended after --urls, which is how the forced-update test
        // passes its release options.
        var process = Process.Start(new ProcessStartInfo("dotnet", [dll, "--urls", Url, .. args]) { RedirectStandardOutput = true })!;
        process.OutputDataReceived += (_, e) => { if (e.Data is not null) Output.Enqueue(e.Data); };
        process.BeginOutputReadLine();
        // The server is killed when the test process exits.
        AppDomain.CurrentDomain.ProcessExit += (_, _) => process.Kill();
        using var http = new HttpClient();
        // Polls the health endpoint and swallows exceptions for the first 100 tries, sleeping 100
        // ms after each failure; after that the filter no longer matches and the exception
        // escapes.
        for (var i = 0; ; i++)
        {
            try { if (http.GetAsync($"{Url}/api/health").Result.IsSuccessStatusCode) return; }
            catch when (i < 100) { Thread.Sleep(100); }
        }
    }

    /// <summary>Points the program's Dev URLs at a server, as a user does with DEV_SERVER_URL.</summary>
    public static void UseServer(string url)
    {
        // Also switches to Dev so that the Dev URL, now read from this variable, is the one in
        // use.
        Environment.SetEnvironmentVariable("DEV_SERVER_URL", url);
        AppConfig.CurrentEnvironment = AppEnvironment.Dev;
    }
}

public static class UI
{
    /// <summary>Runs the dispatcher until the condition holds.</summary>
    public static async Task Until(Func<bool> condition, int timeoutMs = 15000)
    {
        var watch = Stopwatch.StartNew();
        while (true)
        {
            // RunJobs runs queued UI work on this thread, and the Task.Delay lets other work such
            // as HTTP responses finish; at the default 15000 ms and 20 ms steps that is roughly
            // 750 checks.
            Dispatcher.UIThread.RunJobs();
            if (condition()) return;
            if (watch.ElapsedMilliseconds > timeoutMs) throw new TimeoutException("condition not met");
            await Task.Delay(20);
        }
    }

    /// <summary>
    /// The last visible match is the most recently opened window of that type.
    /// </summary>
    public static T Open<T>() where T : Window => TestApp.Opened.OfType<T>().Last(w => w.IsVisible);
    public static Window Dialog(string title) => TestApp.Opened.Last(w => w.IsVisible && w.Title == title);
    public static bool IsOpen(string title) => TestApp.Opened.Any(w => w.IsVisible && w.Title == title);

    public static T Find<T>(this ILogical root, string name) where T : Control =>
        root.GetLogicalDescendants().OfType<T>().First(c => c.Name == name);

    /// <summary>
    /// Matches only buttons whose Content is a plain string equal to the given text.
    /// </summary>
    public static Button Button(this ILogical root, string content) =>
        root.GetLogicalDescendants().OfType<Button>().First(b => b.Content as string == content);

    public static IEnumerable<string?> Texts(this ILogical root) =>
        root.GetLogicalDescendants().OfType<TextBlock>().Select(t => t.Text);

    /// <summary>
    /// Raises ClickEvent directly, so Click handlers run within this call up to their first await.
    /// </summary>
    public static void Press(this Button button) => button.RaiseEvent(new RoutedEventArgs(Avalonia.Controls.Button.ClickEvent));

    /// <summary>Closes every window and empties local storage.</summary>
    public static void Reset()
    {
        // Closes the newest windows first, and ToList takes a snapshot so that a window opened
        // while another is closing does not disturb the loop.
        foreach (var w in TestApp.Opened.Where(w => w.IsVisible).Reverse().ToList()) w.Close();
        TestApp.Opened.Clear();
        // UseServer also resets the environment to Dev, which undoes any switch made by the
        // previous test.
        Stub.UseServer(Stub.Default.Url);
        SecureStorage.ClearAll();
    }

    /// <summary>A signed-in session of the seeded shop, stored as UserSelectionView stores it.</summary>
    public static async Task SignIn(int tenantId = 1, string username = "yacine", string password = "seller123")
    {
        // Builds the session the same way staff selection does: it sets the tenant and the seeded
        // shop name, logs in through the API, and stores the token and the user JSON.
        Reset();
        SecureStorage.Save("tenant_id", tenantId.ToString());
        SecureStorage.SaveTenantName("محل الأمل");
        var res = await ApiClient.Instance.PostAsync<JObject>(ApiEndpoints.Login, new { tenant_id = tenantId, username, password });
        SecureStorage.SaveToken((string)res!["token"]!);
        SecureStorage.SaveUser(res["user"]!.ToString());
    }

    public static Window Host(Control view)
    {
        var window = new Window { Width = 1200, Height = 800, Content = view };
        window.Show();
        return window;
    }
}
