using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using AqsatPlus.Desktop.Config;

namespace AqsatPlus.Desktop.Global.Controls;

/// <summary>
/// Modal message over its owner with one OK button; warnings take the warning colour, errors the
/// error colour.
/// </summary>
public static class DzErrorDialog
{
    public static Task Show(Window owner, string message, string title = "حدث خطأ", bool isWarning = false)
    {
        var dialog = DzDialog.Create(title, isWarning ? AppColors.Warning : AppColors.Error, message);
        var ok = DzDialog.Button("حسناً", AppColors.Primary, true);
        ok.Click += (_, _) => dialog.Close();
        DzDialog.Buttons(dialog).Children.Add(ok);
        return dialog.ShowDialog(owner);
    }
}

/// <summary>
/// The shared frame of the Dz dialogs: a coloured title, the message and a row for the buttons.
/// </summary>
internal static class DzDialog
{
    public static Window Create(string title, Color color, string message)
    {
        var panel = new StackPanel { Margin = new Thickness(24), Spacing = 14 };
        panel.Children.Add(new TextBlock
        {
            Text = title, FontFamily = new FontFamily("Cairo"), FontSize = 16, FontWeight = FontWeight.Bold,
            Foreground = new SolidColorBrush(color)
        });
        panel.Children.Add(new TextBlock
        {
            Text = message, FontFamily = new FontFamily("Cairo"), FontSize = 13, TextWrapping = TextWrapping.Wrap,
            Foreground = new SolidColorBrush(AppColors.TextPrimary)
        });
        panel.Children.Add(new StackPanel
        {
            Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Left, Spacing = 8
        });
        return new Window
        {
            Title = title,
            Width = 400,
            SizeToContent = SizeToContent.Height,
            CanResize = false,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            FlowDirection = FlowDirection.RightToLeft,
            Content = panel
        };
    }

    public static StackPanel Buttons(Window dialog) => (StackPanel)((StackPanel)dialog.Content!).Children[2];

    public static Button Button(string text, Color color, bool filled) => new()
    {
        Content = text,
        FontFamily = new FontFamily("Cairo"),
        Padding = new Thickness(16, 8),
        CornerRadius = new CornerRadius(8),
        Background = filled ? new SolidColorBrush(color) : Brushes.Transparent,
        Foreground = filled ? Brushes.White : new SolidColorBrush(color)
    };
}
