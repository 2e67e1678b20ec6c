/*
 * Drives the customers screen headlessly against the test API server. Each test signs in, hosts a
 * CustomersView, waits for its first rows, then acts through buttons, text boxes and real pointer
 * clicks, and checks what the rows and the dialogs they open show. Rows are found and read by
 * their texts, so every check depends on the server's seeded customers and on the stats it
 * computes for each one. Tests add, edit and delete customers on that shared server, which is why
 * rows are matched by name rather than by position.
 */
using AqsatPlus.Desktop.Core.Network;
using AqsatPlus.Desktop.Data.Models;
using AqsatPlus.Desktop.Features.Contracts;
using AqsatPlus.Desktop.Features.Customers;
using AqsatPlus.Desktop.Global.Controls;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using Xunit;

namespace Desktop.Tests;

public class CustomersTests
{
    /// <summary>
    /// The list fills only after the view's load finishes, so waiting for the first child keeps the
    /// tests from reading an empty panel.
    /// </summary>
    private static async Task<(Window Window, CustomersView View, StackPanel List)> OpenList()
    {
        await UI.SignIn();
        var view = new CustomersView();
        var window = UI.Host(view);
        var list = view.Find<StackPanel>("CustomersListPanel");
        await UI.Until(() => list.Children.Count > 0);
        return (window, view, list);
    }

    /// <summary>
    /// Single throws when no row, or more than one row, carries the name, so a duplicated customer
    /// name fails the test here instead of silently picking one.
    /// </summary>
    private static Border Row(StackPanel list, string name) =>
        list.Children.Cast<Border>().Single(b => b.Texts().Contains(name));

    private static List<string?> Names(StackPanel list) => list.Children.Select(r => r.Texts().ElementAt(1)).ToList(); // after the avatar letter

    [AvaloniaFact]
    public async Task List_ShowsStats_AndSearchAndFiltersNarrowIt()
    {
        var (_, view, list) = await OpenList();
        Assert.Contains("كريم سعدي", Names(list));
        Assert.Contains("أحمد بن علي", Names(list));
        // The loading placeholder must be hidden once rows have arrived.
        Assert.False(view.Find<DzSkeletonLoading>("LoadingPanel").IsVisible);

        // These lines come from the server's stats for this customer: two contracts; an unsettled
        // installment past its due date gives the overdue badge; the nearest draw is the earliest
        // unsettled due date among his auto_debit contracts.
        var karim = Row(list, "كريم سعدي").Texts().ToList();
        Assert.Contains("عدد العقود: 2", karim);
        Assert.Contains("⚠ متأخر الدفع", karim);
        Assert.Contains("سحب آلي", karim);
        Assert.Contains("أقرب سحب: 2026-10-05", karim);
        var settled = Row(list, "سعاد منصوري").Texts().ToList();
        // When every contract is completed, the settled line replaces the overdue, method and draw
        // lines. Because the whole list is compared exactly, this also fixes the order of the
        // texts within a row.
        Assert.Equal(["س", "سعاد منصوري", "Souad Mansouri — 0699887766", "تعديل", "حذف", "✓ تمت تسوية جميع الأقساط", "عدد العقود: 1"], settled);
        // Only five texts, two fewer than the settled row above, so this row shows neither of the
        // two lines that follow the delete button there.
        Assert.Equal(5, Row(list, "أحمد بن علي").Texts().Count());

        var search = view.Find<TextBox>("SearchBox");
        // RunJobs flushes the queued dispatcher work, so the filtering started by the text change
        // has run before the assertions read the list.
        void Search(string q) { search.Text = q; Dispatcher.UIThread.RunJobs(); }
        // Each of these queries, whether Arabic, upper-case Latin or digits, must leave exactly
        // this one customer.
        foreach (var q in new[] { "كريم", "KARIM", "0550998877", "109870003" })
        {
            Search(q);
            Assert.Equal(["كريم سعدي"], Names(list));
        }
        Search("لا أحد بهذا الاسم");
        Assert.Empty(list.Children);
        // With nothing matched, the empty-state panel is shown while the list has no children.
        Assert.True(view.Find<DzEmptyState>("EmptyPanel").IsVisible);
        // Clearing the search before the filter checks lets each filter start from the full list.
        Search("");

        view.Find<ToggleButton>("OverdueFilterBtn").IsChecked = true;
        Assert.Equal(["كريم سعدي"], Names(list));
        view.Find<ToggleButton>("OverdueFilterBtn").IsChecked = false;
        var methods = view.Find<ComboBox>("PaymentMethodFilterCombo");
        // The filter combo is driven by position, so reordering its items changes what these two
        // checks select.
        methods.SelectedIndex = 1;
        Assert.Equal(["كريم سعدي"], Names(list));
        methods.SelectedIndex = 2;
        Assert.Contains("فاطمة الزهراء", Names(list));
        Assert.DoesNotContain("أحمد بن علي", Names(list));
    }

    [AvaloniaFact]
    public async Task AddAndEdit_RequireNameAndPhone_AndReloadTheList()
    {
        var (window, view, list) = await OpenList();
        view.Find<Button>("AddCustomerBtn").Press();
        await UI.Until(() => UI.IsOpen("إضافة عميل جديد"));
        var dialog = UI.Dialog("إضافة عميل جديد");
        dialog.Find<TextBox>("name_ar").Text = "نادية قاسمي";
        dialog.Button("حفظ").Press();
        // This is asserted right after the press with no wait, and it is worded unlike the
        // server's 422 message, so it is the dialog's own check; the dialog stays open.
        Assert.Contains("الاسم بالعربية ورقم الهاتف حقلان مطلوبان", dialog.Texts());
        Assert.True(dialog.IsVisible);

        dialog.Find<TextBox>("phone").Text = "0770445566";
        dialog.Find<TextBox>("first_name_fr").Text = "Nadia";
        dialog.Button("حفظ").Press();
        // Saving closes the dialog and reloads the list, so the new row appears without rebuilding
        // the view.
        await UI.Until(() => Names(list).Contains("نادية قاسمي"));
        Assert.False(dialog.IsVisible);

        Row(list, "نادية قاسمي").Button("تعديل").Press();
        await UI.Until(() => UI.IsOpen("تعديل العميل"));
        var edit = UI.Dialog("تعديل العميل");
        // The edit dialog is filled from the saved customer, which shows that first_name_fr
        // reached the server and came back.
        Assert.Equal("Nadia", edit.Find<TextBox>("first_name_fr").Text);
        edit.Find<TextBox>("phone").Text = "";
        edit.Button("حفظ").Press();
        // An emptied phone blocks saving an edit, just as it blocks adding.
        Assert.True(edit.IsVisible);
        edit.Find<TextBox>("phone").Text = "0770999000";
        edit.Button("حفظ").Press();
        // The row's subtitle joins the French name and the phone with an em dash.
        await UI.Until(() => Row(list, "نادية قاسمي").Texts().Contains("Nadia — 0770999000"));

        // Show returns a task that completes with whether the dialog saved; pressing cancel must
        // give false.
        var cancelled = AddEditCustomerDialog.Show(window);
        await UI.Until(() => UI.IsOpen("إضافة عميل جديد"));
        UI.Dialog("إضافة عميل جديد").Button("إلغاء").Press();
        Assert.False(await cancelled);
    }

    [AvaloniaFact]
    public async Task Delete_AsksFirst_CancelKeepsAndConfirmRemoves()
    {
        await UI.SignIn();
        // The test creates its own customer through the API, so deleting it leaves alone the
        // seeded rows the other tests read.
        await ApiClient.Instance.PostAsync<CustomerItemModel>(ApiEndpoints.Customers, new { name_ar = "زبون للحذف", phone = "0555000111" });
        var (_, _, list) = await OpenList();
        Row(list, "زبون للحذف").Button("حذف").Press();
        await UI.Until(() => UI.IsOpen("حذف العميل"));
        UI.Dialog("حذف العميل").Button("إلغاء").Press();
        // Waiting for the confirm dialog to close first means the cancel has fully taken effect
        // before the list is read.
        await UI.Until(() => !UI.IsOpen("حذف العميل"));
        Assert.Contains("زبون للحذف", Names(list));

        Row(list, "زبون للحذف").Button("حذف").Press();
        await UI.Until(() => UI.IsOpen("حذف العميل"));
        UI.Dialog("حذف العميل").Button("حذف").Press();
        await UI.Until(() => !Names(list).Contains("زبون للحذف"));
    }

    [AvaloniaFact]
    public async Task Contracts_OneOpensDetails_SeveralOpenTheList_NoneOpensNothing()
    {
        var (window, _, list) = await OpenList();
        // A real left click on a row, through the headless window's input.
        static void ClickOn(Window host, Control row)
        {
            // TranslatePoint maps a point 8,8 inside the row into window coordinates. It gives
            // null only when the two share no visual tree, hence the !.
            var point = row.TranslatePoint(new Point(8, 8), host)!.Value;
            host.MouseDown(point, MouseButton.Left);
            host.MouseUp(point, MouseButton.Left);
        }
        void Click(string name) => ClickOn(window, Row(list, name));

        // A customer with a single contract opens that contract's details directly.
        Click("فاطمة الزهراء");
        await UI.Until(() => UI.IsOpen("تفاصيل العقد C-1001"));
        var details = UI.Dialog("تفاصيل العقد C-1001").Texts().ToList();
        Assert.Contains("مدفوع", details);
        Assert.Contains("لم يستحق بعد", details);
        Assert.Contains("60,000 دج", details);
        UI.Dialog("تفاصيل العقد C-1001").Close();

        // A customer with several contracts opens the list of contracts first; clicking a
        // contract's border in that list then opens its details.
        Click("كريم سعدي");
        await UI.Until(() => UI.IsOpen("عقود كريم سعدي"));
        var contracts = UI.Dialog("عقود كريم سعدي");
        Assert.Contains("C-1003", contracts.Texts());
        var first = contracts.GetLogicalDescendants().OfType<Border>().First(b => b.Texts().Contains("C-1002"));
        ClickOn(contracts, first);
        await UI.Until(() => UI.IsOpen("تفاصيل العقد C-1002"));
        var auto = UI.Dialog("تفاصيل العقد C-1002").Texts().ToList();
        // This label appears because the server reports a pending installment whose due date has
        // passed as overdue.
        Assert.Contains("متأخر", auto);
        Assert.Contains("استيراد بريد", auto);
        Assert.Contains("M-2026-0002", auto);
        UI.Dialog("تفاصيل العقد C-1002").Close();
        contracts.Close();

        // Proving that nothing opens needs a fixed wait rather than polling; the count of opened
        // windows must stay the same.
        var before = TestApp.Opened.Count;
        Click("أحمد بن علي");
        await Task.Delay(300);
        Assert.Equal(before, TestApp.Opened.Count);

        // An unknown contract id gets the server's 404, and the dialog shows its message in an
        // error window.
        _ = ContractDetailsDialog.Show(window, 999);
        await UI.Until(() => UI.IsOpen("حدث خطأ"));
        Assert.Contains("العقد غير موجود", UI.Dialog("حدث خطأ").Texts());
    }
}
