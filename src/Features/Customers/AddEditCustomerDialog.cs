using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using AqsatPlus.Desktop.Config;
using AqsatPlus.Desktop.Core.Network;
using AqsatPlus.Desktop.Core.Utils;
using AqsatPlus.Desktop.Data.Models;

namespace AqsatPlus.Desktop.Features.Customers;

/// <summary>
/// Adds a customer, or edits one when given; true after a save, false on cancel.
/// </summary>
public static class AddEditCustomerDialog
{
    public static async Task<bool> Show(Window owner, CustomerItemModel? customer = null)
    {
        // (JSON key, label, value when editing, keyboard: "ar", "fr" or none)
        (string Key, string Label, string? Value, string? Lang)[] specs =
        [
            ("name_ar", "الاسم بالعربية", customer?.NameAr, "ar"),
            ("first_name_fr", "الاسم (بالفرنسية)", customer?.FirstNameFr, "fr"),
            ("last_name_fr", "اللقب (بالفرنسية)", customer?.LastNameFr, "fr"),
            ("phone", "رقم الهاتف", customer?.Phone, null),
            ("phone_2", "رقم هاتف ثانٍ", customer?.Phone2, null),
            ("address", "العنوان", customer?.Address, "ar"),
            ("national_id", "رقم التعريف الوطني", customer?.NationalId, null),
            ("id_card_type", "نوع بطاقة الهوية", customer?.IdCardType, "ar"),
            ("id_card_issue_place", "مكان الإصدار", customer?.IdCardIssuePlace, "ar"),
            ("profession", "المهنة", customer?.Profession, "ar"),
            ("ccp_account", "الحساب الجاري بالبريد (CCP)", customer?.CcpAccount, null),
            ("ccp_key", "المفتاح (Clé)", customer?.CcpKey, null),
            ("notes", "ملاحظات", customer?.Notes, "ar"),
        ];

        var form = new WrapPanel { ItemWidth = 260 };
        var fields = new Dictionary<string, TextBox>();
        foreach (var (key, label, value, lang) in specs)
        {
            var box = new TextBox { Name = key, Text = value, FontFamily = "Cairo", FontSize = 14, CornerRadius = new CornerRadius(10) };
            // The keyboard follows the field's language, on Windows only.
            if (lang == "ar") box.GotFocus += (_, _) => { if (OperatingSystem.IsWindows()) KeyboardLayoutHelper.ActivateArabic(); };
            if (lang == "fr") box.GotFocus += (_, _) => { if (OperatingSystem.IsWindows()) KeyboardLayoutHelper.ActivateFrench(); };
            fields[key] = box;
            form.Children.Add(Labelled(label, box));
        }
        var issueDate = new CalendarDatePicker { Name = "id_card_issue_date", SelectedDate = customer?.IdCardIssueDate, HorizontalAlignment = HorizontalAlignment.Stretch };
        form.Children.Add(Labelled("تاريخ الإصدار", issueDate));

        var errorText = new TextBlock { FontFamily = "Cairo", FontSize = 12, Foreground = new SolidColorBrush(AppColors.Error), IsVisible = false, TextWrapping = TextWrapping.Wrap };
        var saveBtn = new Button
        {
            Content = "حفظ", FontFamily = "Cairo", FontWeight = FontWeight.Bold, Padding = new Thickness(18, 9),
            CornerRadius = new CornerRadius(8), Background = new SolidColorBrush(AppColors.Primary), Foreground = Brushes.White
        };
        var cancelBtn = new Button { Content = "إلغاء", FontFamily = "Cairo", Padding = new Thickness(18, 9), CornerRadius = new CornerRadius(8) };
        var buttons = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
        buttons.Children.Add(saveBtn);
        buttons.Children.Add(cancelBtn);

        var panel = new StackPanel { Margin = new Thickness(24), Spacing = 14 };
        panel.Children.Add(new TextBlock
        {
            Text = customer is null ? "إضافة عميل جديد" : "تعديل العميل", FontFamily = "Cairo", FontSize = 18, FontWeight = FontWeight.Bold,
            Foreground = new SolidColorBrush(AppColors.TextPrimary)
        });
        panel.Children.Add(form);
        panel.Children.Add(errorText);
        panel.Children.Add(buttons);

        var dialog = new Window
        {
            Title = customer is null ? "إضافة عميل جديد" : "تعديل العميل",
            Width = 580, Height = 640,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            FlowDirection = FlowDirection.RightToLeft,
            Background = new SolidColorBrush(AppColors.BackgroundLight),
            Content = new ScrollViewer { Content = panel }
        };

        var saved = false;
        cancelBtn.Click += (_, _) => dialog.Close();
        saveBtn.Click += async (_, _) =>
        {
            errorText.IsVisible = false;
            if (string.IsNullOrWhiteSpace(fields["name_ar"].Text) || string.IsNullOrWhiteSpace(fields["phone"].Text))
            {
                errorText.Text = "الاسم بالعربية ورقم الهاتف حقلان مطلوبان";
                errorText.IsVisible = true;
                return;
            }
            // Blank optional fields go as null, like SignupView's body.
            var body = fields.ToDictionary(f => f.Key, f => (object?)(string.IsNullOrWhiteSpace(f.Value.Text) ? null : f.Value.Text.Trim()));
            body["id_card_issue_date"] = issueDate.SelectedDate?.ToString("yyyy-MM-dd");
            saveBtn.IsEnabled = false;
            try
            {
                if (customer is null)
                    await ApiClient.Instance.PostAsync<CustomerItemModel>(ApiEndpoints.Customers, body);
                else
                    await ApiClient.Instance.PutAsync<CustomerItemModel>(ApiEndpoints.Customer(customer.Id), body);
                saved = true;
                dialog.Close();
            }
            catch (Exception ex)
            {
                errorText.Text = ApiClient.ExtractMessage(ex.Message);
                errorText.IsVisible = true;
            }
            finally
            {
                saveBtn.IsEnabled = true;
            }
        };

        await dialog.ShowDialog(owner);
        return saved;
    }

    private static StackPanel Labelled(string label, Control input)
    {
        var stack = new StackPanel { Spacing = 4, Margin = new Thickness(0, 0, 12, 12) };
        stack.Children.Add(new TextBlock { Text = label, FontFamily = "Cairo", FontSize = 12, Foreground = new SolidColorBrush(AppColors.TextSecondary) });
        stack.Children.Add(input);
        return stack;
    }
}
