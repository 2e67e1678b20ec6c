/*
 * Runs a signup window that validates the form locally and posts a registration through the shared
 * API client. On success it stores the returned tenant id, the tenant name and any activation key
 * in secure storage, then opens the user selection window with a trial-length message. Validation
 * failures appear in the inline error text. Request failures, including a reply with no tenant id,
 * go to an error dialog instead. The signup button stays disabled while the request runs and is
 * restored in the finally block.
 */
using System;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Interactivity;
using AqsatPlus.Desktop.Core.Network;
using AqsatPlus.Desktop.Core.Storage;
using AqsatPlus.Desktop.Global.Controls;
using Newtonsoft.Json;

namespace AqsatPlus.Desktop.Features.Auth;

public partial class SignupView : Window
{
    public SignupView()
    {
        InitializeComponent();
        CloseBtn.Click       += (_, _) => Close();
        SignupBtn.Click      += async (_, _) => await DoSignup();
        // The login window is shown before this one closes, so the app is never left without an
        // open window.
        BackToLoginBtn.Click += (_, _) => { new LoginView().Show(); Close(); };
    }

    private async Task DoSignup()
    {
        // Clearing the old error first keeps a stale message from lingering after a retry that
        // passes validation.
        ErrorText.IsVisible = false;

        if (string.IsNullOrWhiteSpace(TenantNameField.Text) ||
            string.IsNullOrWhiteSpace(OwnerNameField.Text) ||
            string.IsNullOrWhiteSpace(EmailField.Text) ||
            string.IsNullOrWhiteSpace(PasswordField.Text))
        {
            ErrorText.Text = "اسم المحل والاسم والبريد وكلمة المرور كلها حقول مطلوبة";
            ErrorText.IsVisible = true;
            return;
        }
        // Text is known to be non-null here because the blank check above returns otherwise.
        if (PasswordField.Text.Length < 8) { ErrorText.Text = "كلمة المرور يجب أن تكون 8 أحرف على الأقل"; ErrorText.IsVisible = true; return; }
        if (PasswordField.Text != PasswordConfirmField.Text) { ErrorText.Text = "كلمتا المرور غير متطابقتين"; ErrorText.IsVisible = true; return; }

        // Disabling the button stops a second click from posting a duplicate registration while
        // the first is still in flight.
        SignupBtn.IsEnabled    = false;
        SignupBtn.Content      = "جارٍ الإنشاء...";

        try
        {
            var response = await ApiClient.Instance.PostAsync<SignupResponse>(
                ApiEndpoints.Register,
                new
                {
                    tenant_name      = TenantNameField.Text,
                    name             = OwnerNameField.Text,
                    email            = EmailField.Text,
                    phone            = string.IsNullOrWhiteSpace(PhoneField.Text)   ? null : PhoneField.Text,
                    password         = PasswordField.Text,
                    business_description = string.IsNullOrWhiteSpace(BusinessDescriptionField.Text) ? null : BusinessDescriptionField.Text,
                    shop_address         = string.IsNullOrWhiteSpace(ShopAddressField.Text)        ? null : ShopAddressField.Text,
                    postal_ccp_account   = string.IsNullOrWhiteSpace(PostalCcpAccountField.Text)    ? null : PostalCcpAccountField.Text,
                    postal_ccp_key       = string.IsNullOrWhiteSpace(PostalCcpKeyField.Text)          ? null : PostalCcpKeyField.Text,
                    postal_debit_day     = PostalDebitDayField.Value is null ? null : (int?)PostalDebitDayField.Value
                });

            var tenant = response?.Tenant;
            // A reply with no tenant or tenant id is thrown as an error, so it reaches the same
            // dialog as network failures.
            if (tenant is null || tenant.Id is null) throw new Exception("تعذّر إنشاء المحل");

            SecureStorage.Save("tenant_id", tenant.Id.Value.ToString());
            // The stored name prefers the Arabic name, then the plain name, then the text the user
            // typed.
            SecureStorage.SaveTenantName(tenant.NameAr ?? tenant.Name ?? TenantNameField.Text);
            if (!string.IsNullOrEmpty(tenant.ActivationKey))
                SecureStorage.Save("activation_key", tenant.ActivationKey);

            var trialDays = "بضعة";
            // Remaining days are rounded up and floored at zero, so 2.3 days left gives 3 and a
            // past date gives 0. A missing or unparsable date keeps the placeholder text.
            if (tenant.TrialEndsAt != null && DateTime.TryParse(tenant.TrialEndsAt, out var end))
                trialDays = Math.Max(0, (int)Math.Ceiling((end - DateTime.Now).TotalDays)).ToString();

            new UserSelectionView($"تم إنشاء حسابك! فترتك التجريبية {trialDays} أيام").Show();
            Close();
        }
        catch (Exception ex)
        {
            await DzErrorDialog.Show(this, ExtractMessage(ex.Message), "حدث خطأ", false);
        }
        finally
        {
            SignupBtn.IsEnabled = true;
            SignupBtn.Content   = "إنشاء الحساب";
        }
    }

    /// <summary>
    /// Parses the text as JSON and returns its message field when present and non-empty. Otherwise
    /// it returns the raw text. For example, a body with message "x" yields "x", while plain text
    /// fails to parse and comes back unchanged.
    /// </summary>
    private static string ExtractMessage(string raw)
    {
        try { var d = JsonConvert.DeserializeObject<dynamic>(raw); var m = d?.message?.ToString(); return (string)(string.IsNullOrEmpty(m) ? raw : m); }
        catch { return raw; }
    }

    /// <summary>
    /// Maps the registration reply's JSON keys onto properties; everything is nullable because any
    /// key may be absent.
    /// </summary>
    private class SignupResponse
    {
        [JsonProperty("message")] public string?        Message { get; set; }
        [JsonProperty("tenant")]  public TenantPayload? Tenant  { get; set; }
    }
    private class TenantPayload
    {
        [JsonProperty("id")]             public int?   Id            { get; set; }
        [JsonProperty("name")]           public string? Name          { get; set; }
        [JsonProperty("name_ar")]        public string? NameAr        { get; set; }
        [JsonProperty("activation_key")] public string? ActivationKey { get; set; }
        [JsonProperty("trial_ends_at")]  public string? TrialEndsAt   { get; set; }
    }
}
