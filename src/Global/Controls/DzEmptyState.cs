using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using AqsatPlus.Desktop.Config;

namespace AqsatPlus.Desktop.Global.Controls;

/// <summary>
/// A centred message shown when a list has nothing to show.
/// </summary>
public class DzEmptyState : UserControl
{
    private readonly TextBlock _text = new()
    {
        FontFamily = new FontFamily("Cairo"),
        FontSize = 14,
        Foreground = new SolidColorBrush(AppColors.TextSecondary),
        HorizontalAlignment = HorizontalAlignment.Center,
        Margin = new Thickness(0, 24)
    };

    public DzEmptyState() => Content = _text;

    public string? Message
    {
        get => _text.Text;
        set => _text.Text = value;
    }
}
