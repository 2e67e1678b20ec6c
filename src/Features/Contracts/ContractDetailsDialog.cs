using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using AqsatPlus.Desktop.Config;
using AqsatPlus.Desktop.Core.Network;
using AqsatPlus.Desktop.Data.Models;
using AqsatPlus.Desktop.Global.Controls;

namespace AqsatPlus.Desktop.Features.Contracts;

/// <summary>
/// One contract with its figures, instalments, payments and mandates, loaded from the server.
/// </summary>
public static class ContractDetailsDialog
{
    public static async Task Show(Window owner, int contractId)
    {
        ContractItemModel? contract;
        try
        {
            contract = await ApiClient.Instance.GetAsync<ContractItemModel>(ApiEndpoints.Contract(contractId));
            if (contract is null) throw new Exception("تعذّر تحميل العقد");
        }
        catch (Exception ex)
        {
            await DzErrorDialog.Show(owner, ApiClient.ExtractMessage(ex.Message));
            return;
        }

        var panel = new StackPanel { Margin = new Thickness(24), Spacing = 10 };
        panel.Children.Add(Title($"العقد {contract.ContractNumber}"));
        panel.Children.Add(Row(true, "المنتج", "المبلغ الكلي", "المدفوع", "الباقي", "القسط × العدد"));
        panel.Children.Add(Row(false, contract.ProductName ?? "—", $"{contract.TotalAmount:N0} دج",
            $"{contract.PaidAmount:N0} دج", $"{contract.RemainingAmount:N0} دج",
            $"{contract.InstallmentAmount:N0} × {contract.InstallmentsCount}"));
        panel.Children.Add(Row(true, "طريقة الدفع", "الحالة", "تاريخ البدء"));
        panel.Children.Add(Row(false, contract.PaymentMethod == "auto_debit" ? "سحب آلي" : "يدوي",
            contract.Status ?? "—", contract.StartDate?.ToString("yyyy-MM-dd") ?? "—"));

        panel.Children.Add(Title("الأقساط"));
        panel.Children.Add(Row(true, "الرقم", "تاريخ الاستحقاق", "المبلغ", "المدفوع", "الحالة"));
        foreach (var i in contract.Installments)
            panel.Children.Add(Row(false, i.InstallmentNumber.ToString(), i.DueDate.ToString("yyyy-MM-dd"),
                $"{i.Amount:N0} دج", i.PaidAmount is null ? "—" : $"{i.PaidAmount:N0} دج", i.StatusLabelAr));

        panel.Children.Add(Title("الدفعات"));
        panel.Children.Add(Row(true, "التاريخ", "المبلغ", "المصدر"));
        foreach (var p in contract.Payments)
            panel.Children.Add(Row(false, p.PaymentDate.ToString("yyyy-MM-dd"), $"{p.Amount:N0} دج", p.SourceLabelAr));

        panel.Children.Add(Title("أوامر السحب"));
        panel.Children.Add(Row(true, "المرجع", "المبلغ الشهري", "الحالة"));
        foreach (var m in contract.Mandates)
            panel.Children.Add(Row(false, m.ReferenceCode, $"{m.MonthlyAmount:N0} دج", m.Status));

        var dialog = new Window
        {
            Title = $"تفاصيل العقد {contract.ContractNumber}",
            Width = 640, Height = 600,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            FlowDirection = FlowDirection.RightToLeft,
            Background = new SolidColorBrush(AppColors.BackgroundLight),
            Content = new ScrollViewer { Content = panel }
        };
        await dialog.ShowDialog(owner);
    }

    private static TextBlock Title(string text) => new()
    {
        Text = text, FontFamily = "Cairo", FontSize = 15, FontWeight = FontWeight.Bold,
        Foreground = new SolidColorBrush(AppColors.TextPrimary), Margin = new Thickness(0, 8, 0, 0)
    };

    /// <summary>One line of equal columns; a header line is grey, a value line bold.</summary>
    internal static Grid Row(bool header, params string[] cells)
    {
        var grid = new Grid();
        for (var c = 0; c < cells.Length; c++)
        {
            grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            var text = new TextBlock
            {
                Text = cells[c], FontFamily = "Cairo", FontSize = header ? 11 : 13,
                FontWeight = header ? FontWeight.Normal : FontWeight.Bold,
                Foreground = new SolidColorBrush(header ? AppColors.TextSecondary : AppColors.TextPrimary)
            };
            Grid.SetColumn(text, c);
            grid.Children.Add(text);
        }
        return grid;
    }
}
