using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using AqsatPlus.Desktop.Config;

namespace AqsatPlus.Desktop.Global.Controls;

/// <summary>
/// Placeholder rows shown while a list loads.
/// </summary>
public class DzSkeletonLoading : UserControl
{
    public DzSkeletonLoading()
    {
        var rows = new StackPanel { Spacing = 8 };
        for (var i = 0; i < 4; i++)
            rows.Children.Add(new Border
            {
                Height = 56,
                CornerRadius = new CornerRadius(8),
                Background = new SolidColorBrush(AppColors.ShimmerBase),
                Opacity = 1 - i * 0.2
            });
        Content = rows;
    }
}
