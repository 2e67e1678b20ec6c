/*
 * Runs the Velopack update flow. It reads the feed URL from AppConfig, checks for a newer release,
 * asks the user in an Avalonia dialog built in code, then downloads, applies and restarts.
 * CheckAndUpdate returns false when the app isn't a Velopack install, when no release is found,
 * when the user declines, or when any step throws; exceptions are logged as warnings.
 * ShowChangelogDialog resolves only after its modal window closes.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using Serilog;
using Velopack;
using Velopack.Sources;
using AqsatPlus.Desktop.Config;

namespace AqsatPlus.Desktop.Core.Update;

/// <summary>
/// Auto-update via Velopack.
/// </summary>
public class UpdateManager
{
    /// <summary>
    /// Read from AppConfig on every access.
    /// </summary>
    private static string UpdateUrl => AppConfig.VelopackUpdateUrl;

    /// <summary>
    /// Check for updates and optionally prompt the user.
    /// Returns true if an update was applied (app will restart).
    /// </summary>
    public static async Task<bool> CheckAndUpdate(Window? owner = null)
    {
        try
        {
            // The library type is fully qualified because this class is also named UpdateManager.
            var mgr = new Velopack.UpdateManager(new SimpleWebSource(UpdateUrl));
            // IsInstalled is false when the app isn't running from a Velopack install, so nothing
            // else is attempted.
            if (!mgr.IsInstalled) return false;

            var info = await mgr.CheckForUpdatesAsync();
            // Null means the feed has no newer release.
            if (info == null) return false;

            // Show changelog dialog
            var confirmed = await ShowChangelogDialog(owner, info.TargetFullRelease.Version.ToString());
            if (!confirmed) return false;

            await mgr.DownloadUpdatesAsync(info);
            // Velopack applies the downloaded release and restarts the app here.
            mgr.ApplyUpdatesAndRestart(info);
            return true;
        }
        catch (Exception ex)
        {
            // Only the message is logged, not the stack trace.
            Log.Warning("Update check failed: {Error}", ex.Message);
            return false;
        }
    }

    private static async Task<bool> ShowChangelogDialog(Window? owner, string version)
    {
        // Without an owner window there is nothing to show the dialog over, so the update proceeds
        // without asking.
        if (owner == null) return true;

        var dialog = new Window
        {
            Title = $"تحديث جديد v{version}",
            Width = 400,
            Height = 220,
            CanResize = false,
            WindowStartupLocation = WindowStartupLocation.CenterOwner
        };

        // Captured by both click handlers. Closing the window from its title bar leaves this
        // false, which counts as "later".
        bool confirmed = false;

        var panel = new StackPanel { Margin = new Thickness(20), Spacing = 12 };
        panel.Children.Add(new TextBlock
        {
            Text = $"يوجد إصدار جديد: v{version}",
            FontFamily = new FontFamily("Cairo"),
            FontSize = 16,
            FontWeight = FontWeight.Bold
        });
        panel.Children.Add(new TextBlock
        {
            Text = "هل تريد التحديث الآن؟",
            FontFamily = new FontFamily("Cairo"),
            Foreground = Brushes.Gray
        });

        var btnPanel = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Spacing = 8 };
        var btnLater = new Button { Content = "لاحقاً", FontFamily = new FontFamily("Cairo"), Padding = new Thickness(12, 8) };
        var btnUpdate = new Button
        {
            Content = "تحديث الآن",
            FontFamily = new FontFamily("Cairo"),
            Padding = new Thickness(12, 8),
            Background = new SolidColorBrush(AppColors.Primary),
            Foreground = Brushes.White
        };

        // Each handler sets the flag before Close, so the value is in place when ShowDialog
        // completes.
        btnLater.Click += (_, _) => { confirmed = false; dialog.Close(); };
        btnUpdate.Click += (_, _) => { confirmed = true; dialog.Close(); };

        btnPanel.Children.Add(btnLater);
        btnPanel.Children.Add(btnUpdate);
        panel.Children.Add(btnPanel);

        dialog.Content = panel;
        // Waits until the dialog closes.
        await dialog.ShowDialog(owner);

        return confirmed;
    }
}
