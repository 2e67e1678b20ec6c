using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media;
using AqsatPlus.Desktop.Config;
using AqsatPlus.Desktop.Data.Models;
using AqsatPlus.Desktop.Features.Contracts;

namespace AqsatPlus.Desktop.Features.Customers;

/// <summary>
/// A customer's contracts; choosing one opens its details over this dialog.
/// </summary>
public static class CustomerContractsDialog
{
    public static Task Show(Window owner, string customerName, List<ContractItemModel> contracts)
    {
        var dialog = new Window
        {
            Title = $"عقود {customerName}",
            Width = 600, Height = 420,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            FlowDirection = FlowDirection.RightToLeft,
            Background = new SolidColorBrush(AppColors.BackgroundLight)
        };
        var panel = new StackPanel { Margin = new Thickness(24), Spacing = 8 };
        panel.Children.Add(new TextBlock
        {
            Text = $"عقود {customerName}", FontFamily = "Cairo", FontSize = 16, FontWeight = FontWeight.Bold
        });
        panel.Children.Add(ContractDetailsDialog.Row(true, "رقم العقد", "المنتج", "المبلغ الكلي", "الباقي", "الحالة"));
        foreach (var c in contracts)
        {
            var row = new Border
            {
                Background = Brushes.White,
                CornerRadius = new CornerRadius(8),
                Padding = new Thickness(0, 10),
                Cursor = new Cursor(StandardCursorType.Hand),
                Child = ContractDetailsDialog.Row(false, c.ContractNumber, c.ProductName ?? "—",
                    $"{c.TotalAmount:N0} دج", $"{c.RemainingAmount:N0} دج", c.Status ?? "—")
            };
            row.PointerPressed += async (_, _) => await ContractDetailsDialog.Show(dialog, c.Id);
            panel.Children.Add(row);
        }
        dialog.Content = new ScrollViewer { Content = panel };
        return dialog.ShowDialog(owner);
    }
}
