/*
 * Tests the settings screen, the global error handler and ApiClient against the stub ApiServer
 * process, and each test first clears state through UI.Reset or UI.SignIn. The tests drive views
 * by finding named controls and raising their click events. They then pump the dispatcher with
 * UI.Until until an asynchronous load, save or report becomes visible. Several steps clear the
 * stored token partway through to check how views and ApiClient handle an unauthorized reply from
 * the server.
 */
using AqsatPlus.Desktop.Config;
using AqsatPlus.Desktop.Core.Error;
using AqsatPlus.Desktop.Core.Network;
using AqsatPlus.Desktop.Core.Storage;
using AqsatPlus.Desktop.Features.Auth;
using AqsatPlus.Desktop.Features.Settings;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless.XUnit;
using Avalonia.Styling;
using Avalonia.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Desktop.Tests;

public class SettingsAndErrorTests
{
    /// <summary>
    /// Registers a brand-new shop through the API with known signup values and signs in to it, so
    /// later assertions can compare the settings form with exactly these values. UI.Reset runs
    /// first so no earlier session carries over.
    /// </summary>
    private static async Task SignInNewShop()
    {
        UI.Reset();
        // A fresh GUID on each call keeps the email unique, because the server refuses an email
        // that is already in use, as the signup test shows.
        var email = $"s{Guid.NewGuid():N}@example.com";
        var res = await ApiClient.Instance.PostAsync<JObject>(ApiEndpoints.Register, new
        {
            tenant_name = "محل الربيع", name = "خالد", email, password = "secret123", shop_address = "حي السلام", postal_debit_day = 12
        });
        // The tenant id is read from the registration response, and the owner's email and password
        // then act as the username and password for UI.SignIn.
        await UI.SignIn((int)res!["tenant"]!["id"]!, email, "secret123");
    }

    [AvaloniaFact]
    public async Task Settings_LoadSignupValues_RefuseEmptyName_SaveAndReload_ShowTrialStatus_FailedLoadBlocksSave()
    {
        await SignInNewShop();
        var view = new SettingsView();
        UI.Host(view);
        var name = view.Find<TextBox>("ShopNameField");
        // The form fills asynchronously, so the test waits for the shop name first; the remaining
        // fields are expected to be loaded by then.
        await UI.Until(() => name.Text == "محل الربيع");
        Assert.Equal("حي السلام", view.Find<TextBox>("ShopAddressField").Text);
        Assert.Equal(12, view.Find<NumericUpDown>("PostalDebitDayField").Value);
        var status = view.Find<TextBlock>("AccountStatus");
        await UI.Until(() => status.Text is not null);
        // The expected status is built from today's UTC date plus 14 days, which is the trial
        // length set at signup.
        Assert.Equal($"تجريبي — ينتهي في {DateTime.UtcNow.AddDays(14):yyyy-MM-dd}", status.Text);

        // A name made only of whitespace must be rejected on the client before any request, which
        // is why the error text is checked right after Press without waiting.
        name.Text = " ";
        view.Find<Button>("SaveShopSettingsBtn").Press();
        Assert.Equal("اسم المحل مطلوب", view.Find<TextBlock>("ShopSettingsErrorText").Text);

        name.Text = "محل الربيع الجديد";
        view.Find<TextBox>("OwnerNameField").Text = "خالد بن يوسف";
        view.Find<Button>("SaveShopSettingsBtn").Press();
        var root = view.Find<DockPanel>("RootPanel");
        // The success message shows up somewhere under RootPanel rather than in the error block,
        // so the texts of the whole subtree are searched.
        await UI.Until(() => root.Texts().Contains("تم بنجاح — تم حفظ إعدادات المحل بنجاح"));

        // A second view loads from the server again, which proves the save persisted and was not
        // just left in the first view's fields.
        var reloaded = new SettingsView();
        UI.Host(reloaded);
        await UI.Until(() => reloaded.Find<TextBox>("ShopNameField").Text == "محل الربيع الجديد");
        Assert.Equal("خالد بن يوسف", reloaded.Find<TextBox>("OwnerNameField").Text);

        // Once the token is cleared, the load fails as unauthorized, so the view must show the
        // server's message and keep the save button disabled.
        SecureStorage.ClearToken();
        var failed = new SettingsView();
        UI.Host(failed);
        var error = failed.Find<TextBlock>("ShopSettingsErrorText");
        await UI.Until(() => error.IsVisible);
        Assert.Equal("غير مصرح", error.Text);
        Assert.False(failed.Find<Button>("SaveShopSettingsBtn").IsEnabled);
    }

    [AvaloniaFact]
    public async Task Settings_ThemeAndEnvironmentSwitches_AndChangeAccountClearsAll()
    {
        await UI.SignIn();
        var view = new SettingsView();
        var window = UI.Host(view);
        view.Find<ToggleSwitch>("DarkModeSwitch").IsChecked = true;
        // Toggling the switch applies the theme at once through Application.Current, with no
        // separate save step.
        Assert.Equal(ThemeVariant.Dark, Application.Current!.RequestedThemeVariant);
        view.Find<ToggleSwitch>("DarkModeSwitch").IsChecked = false;
        Assert.Equal(ThemeVariant.Light, Application.Current.RequestedThemeVariant);

        // In Dev the displayed URL is DEV_SERVER_URL with /api appended, and Stub.UseServer set
        // that variable to the default stub's address.
        Assert.Equal($"{Stub.Default.Url}/api", view.Find<TextBlock>("EnvUrl").Text);
        view.Find<ToggleSwitch>("EnvSwitch").IsChecked = true;
        // The Prod switch changes AppConfig.CurrentEnvironment for the whole process, so the test
        // switches back to Dev before continuing.
        Assert.Equal(AppEnvironment.Prod, AppConfig.CurrentEnvironment);
        Assert.Equal("https://app-server.example/api", view.Find<TextBlock>("EnvUrl").Text);
        view.Find<ToggleSwitch>("EnvSwitch").IsChecked = false;
        Assert.Equal(AppEnvironment.Dev, AppConfig.CurrentEnvironment);

        view.Find<Button>("ChangeAccountBtn").Press();
        await UI.Until(() => UI.IsOpen("تغيير الحساب"));
        // Cancelling must leave the stored session untouched, which the remaining token confirms.
        UI.Dialog("تغيير الحساب").Button("إلغاء").Press();
        await UI.Until(() => !UI.IsOpen("تغيير الحساب"));
        Assert.NotNull(SecureStorage.GetToken());

        view.Find<Button>("ChangeAccountBtn").Press();
        await UI.Until(() => UI.IsOpen("تغيير الحساب"));
        // Confirming closes the hosting window and opens LoginView, and it clears both the token
        // and the tenant id, so the next start requires a full owner login.
        UI.Dialog("تغيير الحساب").Button("تغيير").Press();
        await UI.Until(() => !window.IsVisible);
        UI.Open<LoginView>();
        Assert.Null(SecureStorage.GetToken());
        Assert.False(SecureStorage.HasTenantId());
    }

    [AvaloniaFact]
    public async Task UnhandledUiException_ShowsDialogOverTheLatestWindowAndReports_SilentOnlyReports()
    {
        UI.Reset();
        var lifetime = TestApp.Lifetime;
        var first = UI.Host(new TextBlock());
        var second = UI.Host(new TextBlock());
        first.Close();
        // After the first window closes, the lifetime's MainWindow must be the newest window that
        // is still open, and the error dialog below must use it as its owner.
        Assert.Same(second, lifetime.MainWindow);

        // Throwing inside a job posted to the dispatcher leaves the exception unhandled on the UI
        // thread, and that is the path that shows the error dialog.
        Dispatcher.UIThread.Post(() => throw new InvalidOperationException("عطل تجريبي"));
        await UI.Until(() => UI.IsOpen("حدث خطأ"));
        Assert.Same(second, UI.Dialog("حدث خطأ").Owner);
        Assert.Contains("عطل تجريبي", UI.Dialog("حدث خطأ").Texts());
        // The report reaches the stub server asynchronously and appears in its printed output,
        // carrying both the message and the exception type name.
        await UI.Until(() => Stub.Default.Output.Any(l => l.Contains("عطل تجريبي") && l.Contains("InvalidOperationException")));
        UI.Dialog("حدث خطأ").Close();

        // HandleSilent must only report: once its line appears in the server output, no error
        // dialog may be open.
        ErrorHandler.HandleSilent(new TimeoutException("عطل صامت"), "test");
        await UI.Until(() => Stub.Default.Output.Any(l => l.Contains("عطل صامت")));
        Assert.False(UI.IsOpen("حدث خطأ"));
    }

    [AvaloniaFact]
    public async Task ApiClient_SendsStoredToken_401IsUnauthorizedWithServerMessage_OtherErrorsCarryTheBody()
    {
        await UI.SignIn();
        // This request succeeds only because ApiClient attaches the token that SignIn stored.
        var customers = await ApiClient.Instance.GetAsync<JArray>(ApiEndpoints.Customers);
        Assert.NotEmpty(customers!);

        // A validation error arrives as a plain Exception whose Message holds the response body,
        // and ExtractMessage pulls the server's message out of that body.
        var invalid = await Assert.ThrowsAsync<Exception>(() => ApiClient.Instance.PutAsync<object>(ApiEndpoints.TenantSettings, new { shop_name = "" }));
        Assert.Equal("اسم المحل مطلوب", ApiClient.ExtractMessage(invalid.Message));

        SecureStorage.ClearToken();
        // A 401 reply is raised as UnauthorizedAccessException, and it also carries the server's
        // message in its Message.
        var unauthorized = await Assert.ThrowsAsync<UnauthorizedAccessException>(() => ApiClient.Instance.GetAsync<JArray>(ApiEndpoints.Customers));
        Assert.Equal("غير مصرح", ApiClient.ExtractMessage(unauthorized.Message));
    }
}
