/*
 * Loads the XAML, sets up a daily rolling file log, then installs global handlers for UI-thread
 * and unobserved task exceptions and opens UpdateGateView as the first window. Logging is
 * configured in Initialize, so it is ready before any handler passes exceptions to ErrorHandler.
 */
using System.IO;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using AqsatPlus.Desktop.Config;
using AqsatPlus.Desktop.Core.Error;
using AqsatPlus.Desktop.Features.Auth;
using Serilog;

namespace AqsatPlus.Desktop;

public partial class App : Application
{
    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);

        // The directory must exist before the file sink writes into it.
        Directory.CreateDirectory(AppConfig.LogsPath);
        // Each file name gets the date after "aqsatplus-"; seven files are kept, each capped at 1
        // GiB (1,073,741,824 bytes).
        Log.Logger = new LoggerConfiguration()
            .WriteTo.File(
                Path.Combine(AppConfig.LogsPath, "aqsatplus-.log"),
                rollingInterval: RollingInterval.Day,
                outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                retainedFileCountLimit: 7,
                fileSizeLimitBytes: 1_073_741_824)
            .CreateLogger();

        Log.Information("AqsatPlus Desktop started — Env: {Env}", AppConfig.CurrentEnvironment);
    }

    public override void OnFrameworkInitializationCompleted()
    {
        Dispatcher.UIThread.UnhandledException += (_, e) =>
        {
            ErrorHandler.Handle(e.Exception, "UI");
            // Marking the exception handled stops the dispatcher from ending the app once
            // ErrorHandler has reported it.
            e.Handled = true;
        };
        TaskScheduler.UnobservedTaskException += (_, e) =>
        {
            ErrorHandler.HandleSilent(e.Exception, "Task");
            // The exception is logged silently instead of shown, and SetObserved stops it from
            // being escalated.
            e.SetObserved();
        };
        // Each top-level window that opens (dialogs have an owner) becomes the MainWindow, so
        // ErrorHandler's dialog always has a live owner after the update window closes.
        Window.WindowOpenedEvent.AddClassHandler<Window>((w, _) =>
        {
            if (w.Owner is null && ApplicationLifetime is IClassicDesktopStyleApplicationLifetime d)
                d.MainWindow = w;
        });

        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            // The update gate opens first; later ownerless windows replace it as MainWindow
            // through the handler above.
            desktop.MainWindow = new UpdateGateView();
        }
        base.OnFrameworkInitializationCompleted();
    }
}
