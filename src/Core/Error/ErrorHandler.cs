/*
 * Central error handling: Handle logs an exception, starts a background report to the server and
 * shows a localized error dialog on the UI thread, while HandleSilent only logs at warning level
 * and reports. Reports go to the error-report endpoint with the stored bearer token when one
 * exists, and a shared flag lets only one report be in flight at a time.
 */
using System.Net.Http;
using System.Text;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Threading;
using AqsatPlus.Desktop.Config;
using Newtonsoft.Json;
using Serilog;
using AqsatPlus.Desktop.Core.Storage;
using AqsatPlus.Desktop.Global.Controls;

namespace AqsatPlus.Desktop.Core.Error;

public static class ErrorHandler
{
    /// <summary>
    /// 1 while a report is being sent, 0 otherwise; changed only through Interlocked.
    /// </summary>
    private static int _isReporting;

    /// <summary>
    /// المعالج المركزي للأخطاء — يعرض نافذة خطأ + يسجل في Serilog
    /// </summary>
    public static void Handle(Exception ex, string? context = null)
    {
        Log.Error(ex, "ErrorHandler [{Context}]", context ?? "unknown");

        // Network, timeout and unauthorized exceptions get fixed Arabic messages; any other type
        // shows its own Message text.
        string message = ex switch
        {
            HttpRequestException => "لا يوجد اتصال بالإنترنت أو الخادم غير متاح",
            TaskCanceledException => "انتهت مهلة الاتصال",
            UnauthorizedAccessException => "انتهت جلستك — يرجى تسجيل الدخول مجدداً",
            _ => ex.Message
        };

        _ = ReportToServerAsync(ex, context);

        // Handle may be called off the UI thread, so the dialog is posted through the dispatcher;
        // with no main window only the log and the report happen.
        Dispatcher.UIThread.InvokeAsync(() =>
        {
            var mainWindow = (Avalonia.Application.Current?.ApplicationLifetime
                              as IClassicDesktopStyleApplicationLifetime)?.MainWindow;
            if (mainWindow != null)
                DzErrorDialog.Show(mainWindow, message, "حدث خطأ", false);
        });
    }

    /// <summary>
    /// Log and report silently (no UI notification)
    /// </summary>
    public static void HandleSilent(Exception ex, string? context = null)
    {
        Log.Warning(ex, "Silent error [{Context}]", context ?? "unknown");
        _ = ReportToServerAsync(ex, context);
    }

    private static async Task ReportToServerAsync(Exception ex, string? context)
    {
        // If another report is still running, this one is dropped rather than queued.
        if (Interlocked.CompareExchange(ref _isReporting, 1, 0) != 0) return;

        try
        {
            var token = SecureStorage.GetToken();
            using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
            if (!string.IsNullOrEmpty(token))
                http.DefaultRequestHeaders.Authorization =
                    new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);

            var report = new
            {
                platform = "avalonia",
                error_type = ex.GetType().Name,
                message = ex.Message,
                context
            };

            var json = JsonConvert.SerializeObject(report);
            await http.PostAsync(
                $"{AppConfig.BaseUrl}/error-report",
                new StringContent(json, Encoding.UTF8, "application/json"));
        }
        catch
        {
            // Silently fail — don't recurse
        }
        finally
        {
            Interlocked.Exchange(ref _isReporting, 0);
        }
    }
}
