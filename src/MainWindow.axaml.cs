using Avalonia.Controls;
using AqsatPlus.Desktop.Core.Network;
using AqsatPlus.Desktop.Core.Storage;
using AqsatPlus.Desktop.Data.Models;
using AqsatPlus.Desktop.Features.Auth;
using AqsatPlus.Desktop.Features.Customers;
using AqsatPlus.Desktop.Features.Settings;
using Newtonsoft.Json;

namespace AqsatPlus.Desktop;

/// <summary>
/// The shell: a side bar for customers, settings and logout, and the chosen view beside it.
/// </summary>
public partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();
        ShopNameText.Text = SecureStorage.GetTenantName() ?? "";
        var userJson = SecureStorage.GetUser();
        UserNameText.Text = userJson is null ? "" : JsonConvert.DeserializeObject<UserModel>(userJson)?.DisplayName;

        CustomersNavBtn.Click += (_, _) => ContentArea.Content = new CustomersView();
        SettingsNavBtn.Click  += (_, _) => ContentArea.Content = new SettingsView();
        LogoutBtn.Click       += async (_, _) => await DoLogout();
        ContentArea.Content = new CustomersView();
    }

    private async Task DoLogout()
    {
        // A failed logout request does not keep the user signed in here.
        try { await ApiClient.Instance.PostAsync<object>(ApiEndpoints.Logout, new { }); }
        catch { /* ignored */ }
        SecureStorage.ClearUserSession();
        new UserSelectionView().Show();
        Close();
    }
}
