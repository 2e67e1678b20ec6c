using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using AqsatPlus.Desktop.Config;

namespace AqsatPlus.Desktop.Global.Controls;

/// <summary>
/// A short note added to a panel for AppConfig.SnackbarDurationSeconds, then removed.
/// </summary>
public static class DzSnackbar
{
    public static async Task Success(Panel host, string message, string title)
    {
        var note = new Border
        {
            Background = new SolidColorBrush(AppColors.Success),
            CornerRadius = new CornerRadius(10),
            Padding = new Thickness(16, 10),
            Margin = new Thickness(24, 8, 24, 16),
            HorizontalAlignment = HorizontalAlignment.Center,
            Child = new TextBlock
            {
                Text = $"{title} — {message}", FontFamily = new FontFamily("Cairo"), FontSize = 13,
                FontWeight = FontWeight.Bold, Foreground = Brushes.White
            }
        };
        // In a DockPanel the last child fills the rest, so the note goes in first, docked at the
        // bottom, and the content keeps its place.
        DockPanel.SetDock(note, Dock.Bottom);
        host.Children.Insert(0, note);
        await Task.Delay(TimeSpan.FromSeconds(AppConfig.SnackbarDurationSeconds));
        host.Children.Remove(note);
    }
}
