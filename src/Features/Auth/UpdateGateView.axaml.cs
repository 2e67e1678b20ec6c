using System.Diagnostics;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using AqsatPlus.Desktop.Core.Storage;
using AqsatPlus.Desktop.Core.Update;
using AqsatPlus.Desktop.Global.Controls;

namespace AqsatPlus.Desktop.Features.Auth;

/// <summary>
/// The first window: Velopack, then the server's version check; with no update it goes on to the
/// shell, the user selection or the owner login.
/// </summary>
public partial class UpdateGateView : Window
{
    private AppUpdateCheckResult? _update;

    public UpdateGateView()
    {
        InitializeComponent();
        Opened += async (_, _) => await CheckAsync();
        LaterBtn.Click += (_, _) => GoOn();
        UpdateBtn.Click += async (_, _) => await DownloadAndInstall();
    }

    private async Task CheckAsync()
    {
        // True means Velopack applied an update and the app restarts.
        if (await UpdateManager.CheckAndUpdate(this)) return;

        _update = await AppUpdateChecker.CheckAsync();
        if (_update is null || !_update.UpdateAvailable)
        {
            GoOn();
            return;
        }

        StatusText.Text = "يوجد تحديث جديد";
        VersionText.Text = $"الإصدار v{_update.LatestVersion}";
        ChangelogText.Text = _update.ChangelogAr;
        LaterBtn.IsVisible = !_update.ForceUpdate;
        UpdatePanel.IsVisible = true;
    }

    private async Task DownloadAndInstall()
    {
        UpdateBtn.IsEnabled = false;
        LaterBtn.IsEnabled = false;
        DownloadProgress.IsVisible = true;
        try
        {
            var url = _update!.DownloadUrl!;
            var dest = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(url).LocalPath));
            await AppUpdateChecker.DownloadWithProgressAsync(url, dest,
                new Progress<double>(p => DownloadProgress.Value = p * 100));
            Process.Start(new ProcessStartInfo(dest) { UseShellExecute = true });
            (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.Shutdown();
        }
        catch (Exception ex)
        {
            await DzErrorDialog.Show(this, ex.Message, "تعذّر التحديث");
            UpdateBtn.IsEnabled = true;
            LaterBtn.IsEnabled = true;
        }
    }

    private void GoOn()
    {
        Window next = SecureStorage.HasRememberMe() && !string.IsNullOrEmpty(SecureStorage.GetToken())
            ? new MainWindow()
            : SecureStorage.HasTenantId() ? new UserSelectionView() : new LoginView();
        next.Show();
        Close();
    }
}
