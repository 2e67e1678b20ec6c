/*
 * Shows the customer list fetched from the API, filters it locally by search text, an overdue
 * toggle and a payment-method combo, and draws it as rows of controls. LoadAsync replaces the
 * cached list and renders it. Each filter event then runs Filtered and Render against that cache
 * again, without a new request. Each row has edit and delete buttons, and clicking the row opens
 * the customer's contracts. A successful add, edit or delete calls LoadAsync again, and request
 * failures appear in an error dialog.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using AqsatPlus.Desktop.Core.Network;
using AqsatPlus.Desktop.Data.Models;
using AqsatPlus.Desktop.Global.Controls;
using Newtonsoft.Json;

namespace AqsatPlus.Desktop.Features.Customers;

public partial class CustomersView : UserControl
{
    /// <summary>
    /// Last list fetched; every filter pass reads from here. It starts empty, so a filter change
    /// before the first load renders the empty panel.
    /// </summary>
    private List<CustomerItemModel> _customers = [];

    public CustomersView()
    {
        InitializeComponent();
        AddCustomerBtn.Click += async (_, _) => await DoAddCustomer();
        SearchBox.TextChanged += (_, _) => Render(Filtered());
        OverdueFilterBtn.IsCheckedChanged += (_, _) => Render(Filtered());
        PaymentMethodFilterCombo.SelectionChanged += (_, _) => Render(Filtered());
        // Not awaited because a constructor cannot be async, so it returns before data arrives
        // while the loading panel is visible.
        LoadAsync();
    }

    private async Task LoadAsync()
    {
        LoadingPanel.IsVisible = true;
        EmptyPanel.IsVisible = false;
        try
        {
            var raw = await ApiClient.Instance.GetAsync<List<CustomerItemModel>>(ApiEndpoints.Customers);
            // A null response becomes an empty list, so Render shows the empty panel rather than
            // failing.
            _customers = raw ?? [];
            LoadingPanel.IsVisible = false;
            Render(Filtered());
        }
        catch (Exception ex)
        {
            LoadingPanel.IsVisible = false;
            // The error dialog needs an owning window; if the view is not attached to one, the
            // error is dropped. On failure the previous cache and rows stay as they were.
            var win = TopLevel.GetTopLevel(this) as Window;
            if (win is not null)
                await DzErrorDialog.Show(win, ExtractMessage(ex.Message));
        }
    }

    private List<CustomerItemModel> Filtered()
    {
        // The query and each field are lowercased, so matching ignores case; for example "  ALI "
        // becomes "ali".
        var q = SearchBox.Text?.Trim().ToLower() ?? "";
        IEnumerable<CustomerItemModel> result = _customers;

        // A null NationalId counts as no match rather than throwing.
        if (q.Length > 0)
            result = result.Where(c =>
                c.NameAr.ToLower().Contains(q) ||
                c.FullNameFr.ToLower().Contains(q) ||
                c.Phone.ToLower().Contains(q) ||
                (c.NationalId?.ToLower().Contains(q) ?? false));

        // IsChecked is nullable, so only an explicit true applies the filter.
        if (OverdueFilterBtn.IsChecked == true)
            result = result.Where(c => c.Stats?.HasOverdue == true);

        // Index 1 keeps auto-debit customers and 2 keeps manual ones; any other index applies no
        // filter. A customer without Stats fails both filters.
        var methodIdx = PaymentMethodFilterCombo.SelectedIndex;
        if (methodIdx == 1) result = result.Where(c => c.Stats?.HasAutoDebit == true);
        else if (methodIdx == 2) result = result.Where(c => c.Stats?.HasManual == true);

        return result.ToList();
    }

    private void Render(List<CustomerItemModel> customers)
    {
        // Every call rebuilds all rows from scratch.
        CustomersListPanel.Children.Clear();
        EmptyPanel.IsVisible = customers.Count == 0;
        if (customers.Count == 0) return;

        foreach (var c in customers)
            CustomersListPanel.Children.Add(BuildRow(c));
    }

    private Border BuildRow(CustomerItemModel customer)
    {
        // Columns are avatar, stretching name column, edit button and delete button.
        var grid = new Grid { ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto,Auto") };

        var avatar = new Border
        {
            Width = 40, Height = 40,
            CornerRadius = new CornerRadius(20),
            Background = new SolidColorBrush(Color.Parse("#E3EFFF")),
            Child = new TextBlock
            {
                Text = customer.Initial,
                FontFamily = "Cairo", FontWeight = FontWeight.Bold,
                Foreground = new SolidColorBrush(Color.Parse("#2F8FFF")),
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            }
        };
        Grid.SetColumn(avatar, 0);

        var nameCol = new StackPanel { Spacing = 2, Margin = new Thickness(12, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
        nameCol.Children.Add(new TextBlock { Text = customer.NameAr, FontFamily = "Cairo", FontWeight = FontWeight.Bold, FontSize = 13 });
        nameCol.Children.Add(new TextBlock
        {
            Text = string.Join(" — ", new[] { customer.FullNameFr, customer.Phone }.Where(s => !string.IsNullOrWhiteSpace(s))),
            FontFamily = "Cairo", FontSize = 11, Foreground = Brushes.Gray
        });
        Grid.SetColumn(nameCol, 1);

        var editBtn = new Button
        {
            Content = "تعديل",
            Background = new SolidColorBrush(Color.Parse("#EEEBFF")),
            Foreground = new SolidColorBrush(Color.Parse("#5B4FE8")),
            FontFamily = "Cairo", FontSize = 11,
            Padding = new Thickness(10, 5),
            CornerRadius = new CornerRadius(6),
            Margin = new Thickness(6, 0),
        };
        editBtn.Click += async (_, e) => { e.Handled = true; await DoEditCustomer(customer); };
        Grid.SetColumn(editBtn, 2);

        var deleteBtn = new Button
        {
            Content = "حذف",
            Background = new SolidColorBrush(Color.Parse("#FFE8ED")),
            Foreground = new SolidColorBrush(Color.Parse("#F13C5E")),
            FontFamily = "Cairo", FontSize = 11,
            Padding = new Thickness(10, 5),
            CornerRadius = new CornerRadius(6),
        };
        // The name is passed along for the confirmation text.
        deleteBtn.Click += async (_, e) => { e.Handled = true; await DeleteCustomer(customer.Id, customer.NameAr); };
        Grid.SetColumn(deleteBtn, 3);

        grid.Children.Add(avatar);
        grid.Children.Add(nameCol);
        grid.Children.Add(editBtn);
        grid.Children.Add(deleteBtn);

        var wrapper = new StackPanel { Spacing = 10 };
        wrapper.Children.Add(grid);

        // The stats row is left out when BuildStatsRow returns null.
        var statsRow = BuildStatsRow(customer.Stats);
        if (statsRow is not null)
            wrapper.Children.Add(statsRow);

        var border = new Border
        {
            Background = new SolidColorBrush(Color.Parse("#F7F6FD")),
            CornerRadius = new CornerRadius(8),
            Padding = new Thickness(12, 10),
            Cursor = new Cursor(StandardCursorType.Hand),
            Child = wrapper
        };

        border.PointerPressed += async (_, e) =>
        {
            // Presses already handled by a child, such as the edit or delete button, are ignored,
            // so those buttons don't also open contracts.
            if (e.GetCurrentPoint(border).Properties.IsLeftButtonPressed && !e.Handled)
                await OnCustomerClicked(customer);
        };

        return border;
    }

    private Panel? BuildStatsRow(CustomerStatsModel? stats)
    {
        // No chips appear for customers with no stats or zero contracts.
        if (stats is null || stats.ContractsCount == 0) return null;

        // 52 equals the 40-wide avatar plus the name column's 12 left margin, so the chips line up
        // under the name text.
        var wrap = new WrapPanel { Margin = new Thickness(52, 0, 0, 0) };

        static void Chip(string text, string color, bool filled, WrapPanel wrap)
        {
            // Outline chips use the colour at 12% opacity as background with full-colour text;
            // filled chips use a solid background with white text.
            var border = new Border
            {
                Background = filled
                    ? new SolidColorBrush(Color.Parse(color))
                    : new SolidColorBrush(Color.Parse(color)) { Opacity = 0.12 },
                CornerRadius = new CornerRadius(20),
                Padding = new Thickness(10, 4),
                Margin = new Thickness(0, 0, 6, 6),
                Child = new TextBlock
                {
                    Text = text, FontFamily = "Cairo", FontSize = 11, FontWeight = FontWeight.Bold,
                    Foreground = filled ? Brushes.White : new SolidColorBrush(Color.Parse(color))
                }
            };
            wrap.Children.Add(border);
        }

        // A fully settled customer gets only the settled chip and the contract count.
        if (stats.AllCompleted)
        {
            Chip("✓ تمت تسوية جميع الأقساط", "#00C875", true, wrap);
            Chip($"عدد العقود: {stats.ContractsCount}", "#6E7591", false, wrap);
            return wrap;          // ← early return; nothing else is shown
        }

        Chip($"عدد العقود: {stats.ContractsCount}", "#6E7591", false, wrap);
        // N0 gives thousands separators and no decimals, for example 125000 becomes "125,000" in
        // an English culture.
        Chip($"الدين الكلي: {stats.TotalDebt:N0} دج", "#5B4FE8", false, wrap);
        Chip($"المحصَّل: {stats.TotalCollected:N0} دج", "#00C875", false, wrap);
        Chip($"الباقي: {stats.Remaining:N0} دج", "#FFA400", false, wrap);

        if (stats.HasManual) Chip("يدوي", "#5B4FE8", false, wrap);
        if (stats.HasAutoDebit) Chip("سحب آلي", "#5B4FE8", false, wrap);
        if (stats.NextDebitDate.HasValue) Chip($"أقرب سحب: {stats.NextDebitDate.Value:yyyy-MM-dd}", "#6E7591", false, wrap);

        // The overdue chip is filled and added last, so it sits at the end of the row.
        if (stats.HasOverdue) Chip("⚠ متأخر الدفع", "#F13C5E", true, wrap);

        return wrap;
    }

    private async Task OnCustomerClicked(CustomerItemModel customer)
    {
        var win = TopLevel.GetTopLevel(this) as Window;
        // Same condition as BuildStatsRow, so rows without chips do nothing when clicked.
        if (win is null || customer.Stats is null || customer.Stats.ContractsCount == 0) return;

        try
        {
            var contracts = await ApiClient.Instance.GetAsync<List<ContractItemModel>>(
                ApiEndpoints.ContractsByCustomer(customer.Id)) ?? [];

            // One contract opens its details directly, several open a list to choose from, and
            // zero does nothing.
            if (contracts.Count == 1)
                await Contracts.ContractDetailsDialog.Show(win, contracts[0].Id);
            else if (contracts.Count > 1)
                await CustomerContractsDialog.Show(win, customer.NameAr, contracts);
        }
        catch (Exception ex)
        {
            await DzErrorDialog.Show(win, ExtractMessage(ex.Message));
        }
    }

    private async Task DeleteCustomer(int customerId, string name)
    {
        var win = TopLevel.GetTopLevel(this) as Window;
        if (win is null) return;
        // Nothing is sent unless the user confirms.
        var confirmed = await DzDeleteDialog.Show(win, "حذف العميل", $"هل تريد حذف {name}؟");
        if (!confirmed) return;
        try
        {
            await ApiClient.Instance.DeleteAsync(ApiEndpoints.Customer(customerId));
            // Reloading refreshes the list after deletion; LoadAsync handles its own errors.
            await LoadAsync();
        }
        catch (Exception ex)
        {
            await DzErrorDialog.Show(win, ExtractMessage(ex.Message));
        }
    }

    private async Task DoAddCustomer()
    {
        var win = TopLevel.GetTopLevel(this) as Window;
        if (win is null) return;
        // The dialog returns true only when something was saved, so cancelling skips the reload.
        var saved = await AddEditCustomerDialog.Show(win);
        if (saved) await LoadAsync();
    }

    private async Task DoEditCustomer(CustomerItemModel customer)
    {
        var win = TopLevel.GetTopLevel(this) as Window;
        if (win is null) return;
        var saved = await AddEditCustomerDialog.Show(win, customer);
        if (saved) await LoadAsync();
    }

    /// <summary>
    /// Tries to read a JSON "message" field from the exception text; for example {"message":"Not
    /// found"} yields "Not found". Text that is not JSON, or has an empty or missing message, comes
    /// back unchanged.
    /// </summary>
    private static string ExtractMessage(string raw)
    {
        try
        {
            var m = JsonConvert.DeserializeObject<dynamic>(raw)?.message?.ToString();
            return string.IsNullOrEmpty(m) ? raw : m;
        }
        catch { return raw; }
    }
}
