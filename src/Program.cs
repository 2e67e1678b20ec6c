using System;
using Avalonia;
using Avalonia.ReactiveUI;
using Velopack;

namespace AqsatPlus.Desktop;

/// <summary>
/// STAThread on Main is needed for platform UI and clipboard work on Windows.
/// </summary>
sealed class Program
{
    // Initialization code. Don't use any Avalonia, third-party APIs or any
    // SynchronizationContext-reliant code before AppMain is called: things aren't initialized
    // yet and stuff might break.
    [STAThread]
    public static void Main(string[] args)
    {
        // Velopack's install and update hooks run here, before anything else starts.
        VelopackApp.Build().Run();
        // Returns only when the desktop lifetime ends, which by default is when the last window
        // closes.
        BuildAvaloniaApp()
            .StartWithClassicDesktopLifetime(args);
    }

    // Avalonia configuration, don't remove; also used by visual designer.
    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .UseReactiveUI()
            .LogToTrace();
}
