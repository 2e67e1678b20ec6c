/*
 * Walks through startup and sign-in one window at a time: UpdateGateView picking the next window,
 * owner signup and login, staff selection and the main shell. Each test watches TestApp.Opened,
 * which records every window shown, to find the window the flow opened next. It also reads
 * SecureStorage to check what each step saved or cleared. The forced-update test starts its own
 * server process with release options and points the Dev URL at it.
 */
using AqsatPlus.Desktop;
using AqsatPlus.Desktop.Core.Storage;
using AqsatPlus.Desktop.Features.Auth;
using AqsatPlus.Desktop.Features.Customers;
using AqsatPlus.Desktop.Features.Settings;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Xunit;

namespace Desktop.Tests;

public class StartupAndAuthTests
{
    [AvaloniaFact]
    public async Task Gate_WithNoUpdate_GoesOnToLoginThenUserSelectionThenRememberedShell()
    {
        UI.Reset();
        // With no update available and nothing stored, the gate hides itself and opens LoginView.
        new UpdateGateView().Show();
        await UI.Until(() => TestApp.Opened.OfType<LoginView>().Any(w => w.IsVisible));
        Assert.False(TestApp.Opened.OfType<UpdateGateView>().Single().IsVisible);

        // A stored tenant id on its own sends the gate to staff selection instead of login.
        SecureStorage.Save("tenant_id", "1");
        new UpdateGateView().Show();
        await UI.Until(() => TestApp.Opened.OfType<UserSelectionView>().Any());

        // Remembered without a token is not enough for the shell.
        SecureStorage.Save("remember_me_user_id", "2");
        new UpdateGateView().Show();
        // The count is 2 because Opened still holds the earlier selection window; nothing resets
        // the list between these gate runs.
        await UI.Until(() => TestApp.Opened.OfType<UserSelectionView>().Count() == 2);
        // SignIn resets storage, so the remembered user id is saved again afterwards; with both a
        // token and a remembered user present, the gate goes straight to MainWindow.
        await UI.SignIn();
        SecureStorage.Save("remember_me_user_id", "2");
        new UpdateGateView().Show();
        await UI.Until(() => TestApp.Opened.OfType<MainWindow>().Any());
    }

    [AvaloniaFact]
    public async Task Gate_WithForcedUpdate_HidesLaterAndDownloadsWithProgress()
    {
        UI.Reset();
        // Starts a separate server process that announces version 9.9.9 as a forced update, and
        // UseServer points the app at it. Later tests return to the default server through
        // UI.Reset.
        var release = new Stub("--release-version", "9.9.9", "--force-update", "true");
        Stub.UseServer(release.Url);
        // The download is expected to land as setup.exe in the temp folder, and deleting any old
        // copy first means the size check proves a fresh download.
        var dest = Path.Combine(Path.GetTempPath(), "setup.exe");
        File.Delete(dest);

        var gate = new UpdateGateView();
        gate.Show();
        await UI.Until(() => gate.Find<StackPanel>("UpdatePanel").IsVisible);
        Assert.Contains("9.9.9", gate.Find<TextBlock>("VersionText").Text);
        // With a forced update, the button for postponing is hidden.
        Assert.False(gate.Find<Button>("LaterBtn").IsVisible);

        gate.Find<Button>("UpdateBtn").Press();
        await UI.Until(() => gate.Find<ProgressBar>("DownloadProgress").Value >= 100);
        // The size is compared with the file the stub serves, found relative to the test output
        // directory.
        Assert.Equal(new FileInfo(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/ApiServer/files/setup.exe")).Length,
            new FileInfo(dest).Length);
    }

    [AvaloniaFact]
    public async Task Signup_OpensUserSelectionWithTrialMessage_AndShowsServerErrors()
    {
        UI.Reset();
        var email = $"shop{Guid.NewGuid():N}@example.com";
        // Fills in and submits a new SignupView, reusing the same email on every call.
        void SignUp(string shop)
        {
            var signup = new SignupView();
            signup.Show();
            signup.Find<TextBox>("TenantNameField").Text = shop;
            signup.Find<TextBox>("OwnerNameField").Text = "سليم";
            signup.Find<TextBox>("EmailField").Text = email;
            signup.Find<TextBox>("PasswordField").Text = "secret123";
            signup.Find<TextBox>("PasswordConfirmField").Text = "secret123";
            signup.Find<Button>("SignupBtn").Press();
        }
        SignUp("محل الفجر");

        await UI.Until(() => TestApp.Opened.OfType<UserSelectionView>().Any());
        var selection = UI.Open<UserSelectionView>();
        // Signup goes straight to staff selection with the trial message and stores the shop name
        // taken from the form.
        Assert.Contains("تم إنشاء حسابك! فترتك التجريبية 14 أيام", selection.Texts());
        Assert.Equal("محل الفجر", SecureStorage.GetTenantName());
        // The owner's name appears only once the user list has finished loading asynchronously.
        await UI.Until(() => selection.Texts().Contains("سليم"));

        // The same email again: the server refuses, the dialog shows its message.
        SignUp("محل آخر");
        // The second signup reuses the email, so the server's refusal must come back through the
        // general error dialog.
        await UI.Until(() => UI.IsOpen("حدث خطأ"));
        Assert.Contains("البريد الإلكتروني مستعمل من قبل", UI.Dialog("حدث خطأ").Texts());
    }

    [AvaloniaFact]
    public async Task OwnerLogin_ListsShops_RefusesEndedTrial_StoresChosenShop()
    {
        UI.Reset();
        var login = new LoginView();
        login.Show();
        var error = login.Find<TextBlock>("ErrorText");
        // Pressing login with empty fields fails on the client at once: the error shows and no
        // shop list is requested.
        login.Find<Button>("LoginBtn").Press();
        Assert.True(error.IsVisible);
        Assert.Empty(login.Find<StackPanel>("TenantsPanel").Children);

        login.Find<TextBox>("EmailField").Text = "owner@example.com";
        login.Find<TextBox>("PasswordField").Text = "wrong-password";
        login.Find<Button>("LoginBtn").Press();
        await UI.Until(() => error.IsVisible && error.Text == "البريد الإلكتروني أو كلمة المرور غير صحيحة");

        login.Find<TextBox>("PasswordField").Text = "password123";
        login.Find<Button>("LoginBtn").Press();
        var shops = login.Find<StackPanel>("TenantsPanel");
        // The seeded owner has two shops; the first is active and can be chosen, while the
        // second's trial has ended and its button is disabled.
        await UI.Until(() => shops.Children.Count == 2);
        var buttons = shops.Children.Cast<Button>().ToList();
        Assert.Contains("🟢 نشط", buttons[0].Texts());
        Assert.True(buttons[0].IsEnabled);
        Assert.Contains("⛔ انتهت التجربة", buttons[1].Texts());
        Assert.False(buttons[1].IsEnabled);

        // Choosing a shop stores its id, name and activation key synchronously, then hides the
        // login window and opens staff selection.
        buttons[0].Press();
        Assert.Equal("1", SecureStorage.Get("tenant_id"));
        Assert.Equal("محل الأمل", SecureStorage.GetTenantName());
        Assert.Equal("A1B2C3D4E5F60718", SecureStorage.Get("activation_key"));
        Assert.False(login.IsVisible);
        UI.Open<UserSelectionView>();
    }

    [AvaloniaFact]
    public async Task StaffSignIn_RemembersUser_ShellNavigates_LogoutKeepsShop()
    {
        UI.Reset();
        // Simulates a shop that has already been chosen, skipping the owner login.
        SecureStorage.Save("tenant_id", "1");
        SecureStorage.SaveTenantName("محل الأمل");
        var selection = new UserSelectionView();
        selection.Show();
        var users = selection.Find<StackPanel>("UsersPanel");
        await UI.Until(() => users.Children.Count > 0);
        // This seeded user is expected to be left out of the list.
        Assert.DoesNotContain("عمر قديم", users.Texts());
        var seller = users.Children.Cast<Button>().Single(b => b.Texts().Contains("ياسين حمدي"));
        Assert.Contains("بائع", seller.Texts());

        seller.Press();
        var error = selection.Find<TextBlock>("ErrorText");
        selection.Find<Button>("LoginBtn").Press();
        // An empty password is caught on the client before any request is sent.
        Assert.Equal("كلمة المرور مطلوبة", error.Text);
        selection.Find<TextBox>("PasswordField").Text = "nope";
        selection.Find<Button>("LoginBtn").Press();
        await UI.Until(() => error.Text == "اسم المستخدم أو كلمة المرور غير صحيحة");

        selection.Find<TextBox>("PasswordField").Text = "seller123";
        // Remember me stores the user id, which lets a later gate start skip selection, but as the
        // first test shows only when a token is also stored.
        selection.Find<CheckBox>("RememberMeBox").IsChecked = true;
        selection.Find<Button>("LoginBtn").Press();
        await UI.Until(() => TestApp.Opened.OfType<MainWindow>().Any());
        Assert.Equal("2", SecureStorage.Get("remember_me_user_id"));
        Assert.Equal("seller", SecureStorage.Get("current_user_role"));
        Assert.NotNull(SecureStorage.GetToken());

        var shell = UI.Open<MainWindow>();
        Assert.Contains("ياسين حمدي", shell.Texts());
        Assert.Contains("محل الأمل", shell.Texts());
        var content = shell.Find<ContentControl>("ContentArea");
        // The shell opens on the customers view and replaces the content of ContentArea whenever a
        // navigation button is pressed.
        Assert.IsType<CustomersView>(content.Content);
        shell.Find<Button>("SettingsNavBtn").Press();
        Assert.IsType<SettingsView>(content.Content);
        shell.Find<Button>("CustomersNavBtn").Press();
        Assert.IsType<CustomersView>(content.Content);

        // Logout removes the token and the remembered user but keeps tenant_id, so the app returns
        // to staff selection rather than to owner login.
        shell.Find<Button>("LogoutBtn").Press();
        await UI.Until(() => !shell.IsVisible);
        UI.Open<UserSelectionView>();
        Assert.Null(SecureStorage.GetToken());
        Assert.False(SecureStorage.HasRememberMe());
        Assert.Equal("1", SecureStorage.Get("tenant_id"));
    }
}
