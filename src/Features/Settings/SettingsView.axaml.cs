/*
 * Code-behind for the settings screen: it wires the theme and environment switches, loads the
 * account status and shop settings from the API, saves edited shop settings back, and switches
 * account by sending the user to the login window. The constructor attaches the handlers and
 * starts two fire-and-forget loads that fill the controls when they finish. Both shop-settings
 * paths pass exception messages through ExtractMessage, which pulls out a JSON "message" field
 * when there is one.
 */
using System;
using Avalonia.Interactivity;
using AqsatPlus.Desktop.Config;
using AqsatPlus.Desktop.Core.Network;
using AqsatPlus.Desktop.Core.Storage;
using AqsatPlus.Desktop.Features.Auth;
using AqsatPlus.Desktop.Global.Controls;
using Avalonia.Controls;
using Avalonia.Styling;
using Newtonsoft.Json;

namespace AqsatPlus.Desktop.Features.Settings;

public partial class SettingsView : UserControl
{
    // ── DTOs ──────────────────────────────────────────────────────────────────

    private record ShopSettingsResponse(
        [property: JsonProperty("shop_name")]              string ShopName,
        [property: JsonProperty("owner_name")]             string? OwnerName,
        [property: JsonProperty("company_phone")]          string? CompanyPhone,
        [property: JsonProperty("company_address")]        string? CompanyAddress,
        [property: JsonProperty("business_description")]   string? BusinessDescription,
        [property: JsonProperty("postal_ccp_account")]     string? PostalCcpAccount,
        [property: JsonProperty("postal_ccp_key")]         string? PostalCcpKey,
        [property: JsonProperty("postal_debit_day")]       int     PostalDebitDay);

    /// <summary>
    /// The end dates are kept as strings; LoadAccountStatusAsync shows only their first ten
    /// characters.
    /// </summary>
    private record TenantInfoResponse(
        [property: JsonProperty("tenant_name")]          string  TenantName,
        [property: JsonProperty("status")]               string  Status,
        [property: JsonProperty("trial_ends_at")]        string? TrialEndsAt,
        [property: JsonProperty("subscription_ends_at")] string? SubscriptionEndsAt);

    // ── Constructor ───────────────────────────────────────────────────────────

    public SettingsView()
    {
        InitializeComponent();

        // Dark mode toggle
        bool isDark = Avalonia.Application.Current?.ActualThemeVariant == ThemeVariant.Dark;
        // The switch is set before its handler is attached, so showing the current theme does not
        // itself request a theme change.
        DarkModeSwitch.IsChecked = isDark;
        DarkModeSwitch.IsCheckedChanged += (_, _) =>
        {
            // RequestedThemeVariant is set on the application, so the change applies to the whole
            // app, not just this view.
            Avalonia.Application.Current!.RequestedThemeVariant =
                DarkModeSwitch.IsChecked == true ? ThemeVariant.Dark : ThemeVariant.Light;
        };

        // Environment toggle
        EnvSwitch.IsChecked = AppConfig.CurrentEnvironment == AppEnvironment.Prod;
        EnvUrl.Text = AppConfig.BaseUrl;
        EnvSwitch.IsCheckedChanged += (_, _) =>
        {
            AppConfig.CurrentEnvironment = EnvSwitch.IsChecked == true
                ? AppEnvironment.Prod
                : AppEnvironment.Dev;
            // BaseUrl is read again after the change so the label shows the URL AppConfig gives
            // for the newly chosen environment.
            EnvUrl.Text = AppConfig.BaseUrl;
        };

        // Read-only account section
        AccountTenantName.Text = SecureStorage.GetTenantName() ?? "—";
        // Not awaited; LoadAccountStatusAsync catches its own failures and writes a message into
        // AccountStatus.
        _ = LoadAccountStatusAsync();

        ChangeAccountBtn.Click += async (_, _) =>
        {
            await DoChangeAccount();
        };

        // Save shop settings
        SaveShopSettingsBtn.Click += async (_, _) =>
        {
            await DoSaveShopSettings();
        };

        // Fire-and-forget: a failure shows its message and keeps save disabled, so empty fields
        // are never saved over the stored settings. A null response leaves the fields as they are.
        _ = LoadShopSettingsAsync();
    }

    // ── Handlers ──────────────────────────────────────────────────────────────

    private async Task LoadShopSettingsAsync()
    {
        try
        {
            var data = await ApiClient.Instance.GetAsync<ShopSettingsResponse>(
                ApiEndpoints.TenantSettings);
            if (data is null) return;

            ShopNameField.Text   = data.ShopName;
            OwnerNameField.Text  = data.OwnerName;
            ShopPhoneField.Text  = data.CompanyPhone;
            ShopAddressField.Text = data.CompanyAddress;
            BusinessDescriptionField.Text = data.BusinessDescription;
            PostalCcpAccountField.Text    = data.PostalCcpAccount;
            PostalCcpKeyField.Text        = data.PostalCcpKey;
            PostalDebitDayField.Value     = data.PostalDebitDay;
        }
        catch (Exception ex)
        {
            ShopSettingsErrorText.Text = ExtractMessage(ex.Message);
            ShopSettingsErrorText.IsVisible = true;
            SaveShopSettingsBtn.IsEnabled = false;
        }
    }

    private async Task DoSaveShopSettings()
    {
        // Clears any earlier error before validating, so a stale message does not stay beside a
        // new result.
        ShopSettingsErrorText.IsVisible = false;

        // A null, empty or whitespace-only shop name is rejected here and no request is sent.
        if (string.IsNullOrWhiteSpace(ShopNameField.Text))
        {
            ShopSettingsErrorText.Text = "اسم المحل مطلوب";
            ShopSettingsErrorText.IsVisible = true;
            return;
        }

        // Disabled while the request is in flight so repeated clicks cannot send overlapping
        // saves; the finally block turns it back on whether the save succeeds or fails.
        SaveShopSettingsBtn.IsEnabled = false;
        try
        {
            // The property names match the JsonProperty names of ShopSettingsResponse, so the load
            // and the save use one shape. An empty debit-day field is sent as 1, and the int cast
            // truncates a fractional value, so 15.7 is sent as 15.
            await ApiClient.Instance.PutAsync<object>(
                ApiEndpoints.TenantSettings,
                new
                {
                    shop_name             = ShopNameField.Text,
                    owner_name            = OwnerNameField.Text,
                    company_phone         = ShopPhoneField.Text,
                    company_address       = ShopAddressField.Text,
                    business_description  = BusinessDescriptionField.Text,
                    postal_ccp_account    = PostalCcpAccountField.Text,
                    postal_ccp_key        = PostalCcpKeyField.Text,
                    postal_debit_day      = (int)(PostalDebitDayField.Value ?? 1),
                });

            // Reached only if PutAsync returned without throwing.
            await DzSnackbar.Success(RootPanel, "تم حفظ إعدادات المحل بنجاح", "تم بنجاح");
        }
        catch (Exception ex)
        {
            ShopSettingsErrorText.Text = ExtractMessage(ex.Message);
            ShopSettingsErrorText.IsVisible = true;
        }
        finally
        {
            SaveShopSettingsBtn.IsEnabled = true;
        }
    }

    private async Task LoadAccountStatusAsync()
    {
        try
        {
            var info = await ApiClient.Instance.GetAsync<TenantInfoResponse>(ApiEndpoints.TenantInfo);
            if (info is null) return;

            // Known status codes get Arabic labels; any other code is shown as received, and a
            // null status shows a dash.
            string statusLabel = info.Status switch
            {
                "active"    => "نشط",
                "trial"     => "تجريبي",
                "suspended" => "معلّق",
                "expired"   => "منتهي",
                _           => info.Status ?? "—",
            };

            // A trial account shows its trial end; every other status shows the subscription end.
            // If the chosen date is shorter than ten characters, the range throws and the catch
            // below shows the failure text.
            string? expiry = info.Status == "trial" ? info.TrialEndsAt : info.SubscriptionEndsAt;
            AccountStatus.Text = expiry != null
                ? $"{statusLabel} — ينتهي في {expiry[..10]}"
                : statusLabel;
        }
        catch
        {
            // Any failure, network or formatting, replaces the status with the same failure text.
            AccountStatus.Text = "تعذّر تحميل حالة الاشتراك";
        }
    }

    private async Task DoChangeAccount()
    {
        // If the view is not hosted directly in a Window, the action silently does nothing.
        var win = TopLevel.GetTopLevel(this) as Window;
        if (win is null) return;

        bool confirmed = await DzDeleteDialog.ShowConfirm(
            win, "تغيير الحساب",
            "سيتم تسجيل خروجك من هذا الحساب بالكامل",
            "تغيير");

        if (!confirmed) return;

        // Stored data is cleared before the login window opens, so the next sign-in starts from
        // empty storage.
        SecureStorage.ClearAll();
        new LoginView().Show();
        win.Close();
    }

    private static string ExtractMessage(string raw)
    {
        try
        {
            // If raw is {"message":"x"}, the result is "x". If the JSON has no message field, msg
            // is null and raw is returned. Text that is not JSON makes parsing throw, and the
            // catch also returns raw.
            dynamic? parsed = JsonConvert.DeserializeObject<dynamic>(raw);
            string? msg = parsed?.message?.ToString();
            return string.IsNullOrEmpty(msg) ? raw : msg;
        }
        catch
        {
            return raw;
        }
    }
}
