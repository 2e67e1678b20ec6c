using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using AqsatPlus.Desktop.Core.Network;
using AqsatPlus.Desktop.Core.Storage;
using AqsatPlus.Desktop.Data.Models;

namespace AqsatPlus.Desktop.Features.Auth;

/// <summary>
/// The shop owner signs in and picks one of the shops; a blocked shop can't be chosen.
/// </summary>
public partial class LoginView : Window
{
    public LoginView()
    {
        InitializeComponent();
        CloseBtn.Click  += (_, _) => Close();
        LoginBtn.Click  += async (_, _) => await DoLogin();
        SignupBtn.Click += (_, _) => { new SignupView().Show(); Close(); };
    }

    private async Task DoLogin()
    {
        ErrorText.IsVisible = false;
        if (string.IsNullOrWhiteSpace(EmailField.Text) || string.IsNullOrWhiteSpace(PasswordField.Text))
        {
            ErrorText.Text = "البريد الإلكتروني وكلمة المرور مطلوبان";
            ErrorText.IsVisible = true;
            return;
        }

        LoginBtn.IsEnabled = false;
        try
        {
            var tenants = await ApiClient.Instance.PostAsync<List<TenantItemModel>>(
                ApiEndpoints.OwnerLogin, new { email = EmailField.Text.Trim(), password = PasswordField.Text }) ?? [];
            TenantsPanel.Children.Clear();
            foreach (var t in tenants)
                TenantsPanel.Children.Add(BuildTenantButton(t));
        }
        catch (Exception ex)
        {
            ErrorText.Text = ApiClient.ExtractMessage(ex.Message);
            ErrorText.IsVisible = true;
        }
        finally
        {
            LoginBtn.IsEnabled = true;
        }
    }

    private Button BuildTenantButton(TenantItemModel tenant)
    {
        var content = new StackPanel { Spacing = 2 };
        content.Children.Add(new TextBlock { Text = tenant.TenantName, FontFamily = "Cairo", FontWeight = FontWeight.Bold, FontSize = 14 });
        content.Children.Add(new TextBlock
        {
            Text = tenant.StatusBadgeText, FontFamily = "Cairo", FontSize = 12,
            Foreground = new SolidColorBrush(Color.Parse(tenant.StatusBadgeColor))
        });
        var button = new Button
        {
            Content = content,
            IsEnabled = tenant.CanEnter,
            Background = new SolidColorBrush(Color.Parse("#F7F6FD")),
            HorizontalAlignment = HorizontalAlignment.Stretch,
            Padding = new Thickness(14, 10),
            CornerRadius = new CornerRadius(10)
        };
        button.Click += (_, _) =>
        {
            // Stored as SignupView stores a new shop.
            SecureStorage.Save("tenant_id", tenant.TenantId.ToString());
            SecureStorage.SaveTenantName(tenant.TenantName ?? "");
            if (!string.IsNullOrEmpty(tenant.ActivationKey))
                SecureStorage.Save("activation_key", tenant.ActivationKey);
            new UserSelectionView().Show();
            Close();
        };
        return button;
    }
}
