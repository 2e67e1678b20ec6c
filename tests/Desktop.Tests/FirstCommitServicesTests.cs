/*
 * Checks the client's building blocks one at a time, mostly without any view: the session store,
 * backups, token search, Algerian date and phone formatting, endpoint URLs, the models' computed
 * labels, the date-range filter and the image loader. Tests marked AvaloniaFact run on the
 * headless UI thread; the others are plain xUnit facts. Some tests set process-wide state before
 * reading it: SecureStorage contents, BackupService.BackupFolder, the server URL or
 * AppConfig.CurrentEnvironment.
 */
using AqsatPlus.Desktop.Config;
using AqsatPlus.Desktop.Core.Backup;
using AqsatPlus.Desktop.Core.Network;
using AqsatPlus.Desktop.Core.Storage;
using AqsatPlus.Desktop.Core.Utils;
using AqsatPlus.Desktop.Data.Models;
using AqsatPlus.Desktop.Global.Controls;
using AqsatPlus.Desktop.Global.Localization;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Xunit;

namespace Desktop.Tests;

public class FirstCommitServicesTests
{
    [AvaloniaFact]
    public void SecureStorage_RoundTrips_ClearUserSessionKeepsShop_ClearAllDropsEverything()
    {
        UI.Reset();
        SecureStorage.SaveToken("t-1");
        SecureStorage.SaveUser("{\"id\":2}");
        SecureStorage.SaveTenantName("محل الأمل");
        SecureStorage.Save("tenant_id", "1");
        foreach (var key in new[] { "current_user_id", "current_user_name", "current_user_role", "remember_me_user_id" })
            SecureStorage.Save(key, "x");
        // A second SaveToken replaces the first.
        SecureStorage.SaveToken("t-2");
        Assert.Equal("t-2", SecureStorage.GetToken());
        Assert.Equal("{\"id\":2}", SecureStorage.GetUser());
        // HasRememberMe becomes true once remember_me_user_id holds a value.
        Assert.True(SecureStorage.HasTenantId() && SecureStorage.HasRememberMe());

        // ClearUserSession drops the token, the current_user keys and remember-me, but keeps
        // tenant_id and the shop name. The shell's logout clears the session this way and then
        // opens user selection.
        SecureStorage.ClearUserSession();
        Assert.Null(SecureStorage.GetToken());
        Assert.Null(SecureStorage.Get("current_user_role"));
        Assert.False(SecureStorage.HasRememberMe());
        Assert.Equal("1", SecureStorage.Get("tenant_id"));
        Assert.Equal("محل الأمل", SecureStorage.GetTenantName());

        // An empty tenant_id counts as no tenant id.
        SecureStorage.Save("tenant_id", "");
        Assert.False(SecureStorage.HasTenantId());
        SecureStorage.ClearAll();
        Assert.Null(SecureStorage.GetTenantName());
        Assert.Null(SecureStorage.GetUser());
    }

    [AvaloniaFact]
    public void BackupService_CreatesListsAndRestores_AndReportsFailureAsNull()
    {
        UI.Reset();
        BackupService.BackupFolder = Directory.CreateTempSubdirectory("backups").FullName;
        SecureStorage.Save("tenant_id", "7");
        // CreateBackup returns the path of the new backup, and ListBackups then returns exactly
        // that one path.
        var backup = BackupService.CreateBackup();
        Assert.NotNull(backup);
        Assert.Equal([backup], BackupService.ListBackups());

        // The value is changed after the backup and then the backup is restored; getting 7 back
        // shows that the backup captured the stored values.
        SecureStorage.Save("tenant_id", "8");
        BackupService.RestoreBackup(backup!);
        Assert.Equal("7", SecureStorage.Get("tenant_id"));

        // Pointing the folder beneath the backup just made makes creation fail. CreateBackup
        // reports that failure as null rather than throwing, and listing that folder gives
        // nothing.
        BackupService.BackupFolder = Path.Combine(backup!, "not-a-folder");
        Assert.Null(BackupService.CreateBackup());
        Assert.Empty(BackupService.ListBackups());
    }

    [Fact]
    public void SmartSearch_NeedsEveryTokenInAnyOrder_IgnoresShortOnes()
    {
        string[] values = ["Samsung Galaxy A56", "كتف واقي"];
        // Every token must be found, in any order and in any of the values, with case ignored: كتف
        // matches the second value and samsung matches the first.
        Assert.True(SmartSearch.Matches(values, "كتف samsung"));
        // The one-letter x is ignored, so only GALAXY has to match; the extra spaces don't count.
        Assert.True(SmartSearch.Matches(values, "  GALAXY  x "));
        // A single missing token fails the whole query.
        Assert.False(SmartSearch.Matches(values, "كتف iphone"));
        // A query made only of short tokens leaves nothing to check, so it matches.
        Assert.True(SmartSearch.Matches(values, "x"));
        Assert.Null(SmartSearch.PrepareQuery("   "));
        // PrepareQuery only trims the ends and keeps one-letter words, so short tokens are dropped
        // when matching, not here.
        Assert.Equal("a b", SmartSearch.PrepareQuery(" a b "));
    }

    [Fact]
    public void DzLocalization_NamesDaysAndMonths_FormatsPhones_FindsOperators()
    {
        // FormatDate puts the weekday name before a zero-padded dd/MM/yyyy: 13 December 2026 is a
        // Sunday and 3 January 2026 is a Saturday.
        Assert.Equal("الأحد 13/12/2026", DzLocalization.FormatDate(new DateTime(2026, 12, 13)));
        Assert.Equal("السبت 03/01/2026", DzLocalization.FormatDate(new DateTime(2026, 1, 3)));
        // FormatDateShort leaves the day unpadded and writes the month as a name.
        Assert.Equal("5 جانفي 2026", DzLocalization.FormatDateShort(new DateTime(2026, 1, 5)));
        Assert.Equal("31 ديسمبر 2026", DzLocalization.FormatDateShort(new DateTime(2026, 12, 31)));
        Assert.Equal("0661.23.45.67", DzLocalization.FormatPhone("0661 23-45-67"));
        Assert.Equal("066123456", DzLocalization.FormatPhone("066123456"));
        // The operator is chosen from the leading digits, with dots and spaces ignored; the +213
        // form gives global.
        Assert.Equal("mobilis", DzLocalization.GetOperator("0661.23.45.67"));
        Assert.Equal("djezzy", DzLocalization.GetOperator(" 07 70"));
        Assert.Equal("ooredoo", DzLocalization.GetOperator("0550"));
        Assert.Equal("global", DzLocalization.GetOperator("+213661"));
        // A prefix that matches none of these operators gets the generic name.
        Assert.Equal("مشغّل آخر", DzLocalization.GetOperatorName("021"));
        Assert.Equal("Assets/Images/operators/djezzy.png", DzLocalization.GetOperatorImagePath("0770"));
    }

    [Fact]
    public void ApiEndpoints_BuildTheirUrlForms()
    {
        // Stub.UseServer sets the base URL that every endpoint builder prefixes; contract_id is
        // added only when it is given.
        Stub.UseServer("http://127.0.0.1:9");
        Assert.Equal("http://127.0.0.1:9/api/customers/7", ApiEndpoints.Customer(7));
        Assert.Equal("http://127.0.0.1:9/api/contracts?customer_id=7", ApiEndpoints.ContractsByCustomer(7));
        Assert.Equal("http://127.0.0.1:9/api/postal-transactions?customer_id=5&contract_id=12", ApiEndpoints.PostalTransactions(5, 12));
        Assert.Equal("http://127.0.0.1:9/api/postal-transactions?customer_id=5", ApiEndpoints.PostalTransactions(5));
        Assert.Equal("http://127.0.0.1:9/api/app-version/check?platform=avalonia&current_version=1.2.3", ApiEndpoints.CheckVersion("1.2.3"));
        // Logout is read after switching to Prod and carries the production host, so that endpoint
        // is built from the current environment on each read rather than fixed once.
        AppConfig.CurrentEnvironment = AppEnvironment.Prod;
        Assert.Equal("https://app-server.example/api/auth/logout", ApiEndpoints.Logout);
        Stub.UseServer(Stub.Default.Url);
    }

    [Fact]
    public void Models_LabelsAndRules()
    {
        // HasActiveContracts needs at least one contract that is not all completed; with
        // PaymentMethods holding only manual, HasManual is true and HasAutoDebit is false.
        var stats = new CustomerStatsModel { ContractsCount = 1, PaymentMethods = ["manual"] };
        Assert.True(stats.HasActiveContracts && stats.HasManual && !stats.HasAutoDebit);
        Assert.False(new CustomerStatsModel { ContractsCount = 1, AllCompleted = true }.HasActiveContracts);
        Assert.False(new CustomerStatsModel().HasActiveContracts);
        // A customer with no name shows ؟ as its initial, and FullNameFr with only a last name has
        // no leading space.
        Assert.Equal("؟", new CustomerItemModel().Initial);
        Assert.Equal("Ali", new CustomerItemModel { LastNameFr = "Ali" }.FullNameFr);

        // The trial badge shows only the date part of TrialEndsAt.
        Assert.Equal("🟡 تجريبي — ينتهي في 2027-01-01", new TenantItemModel { Status = "trial", TrialEndsAt = "2027-01-01T00:00:00Z" }.StatusBadgeText);
        Assert.Equal("#00C875", new TenantItemModel { Status = "active" }.StatusBadgeColor);
        // Blocked overrides an active status: the reason picks the badge text, the colour changes
        // and CanEnter is false. With no reason, the generic blocked label is used.
        var suspended = new TenantItemModel { Status = "active", Blocked = true, BlockReason = "suspended" };
        Assert.Equal(("🔴 معلّق", "#F13C5E", false), (suspended.StatusBadgeText, suspended.StatusBadgeColor, suspended.CanEnter));
        Assert.Equal("⛔ منتهي", new TenantItemModel { Status = "active", Blocked = true, BlockReason = "expired" }.StatusBadgeText);
        Assert.Equal("⛔ محجوب", new TenantItemModel { Status = "active", Blocked = true }.StatusBadgeText);

        // A missing role shows a dash.
        Assert.Equal("مدير", new UserItemModel { Role = "manager" }.RoleLabelAr);
        Assert.Equal("—", new UserItemModel().RoleLabelAr);
        Assert.Equal("b", new UserItemModel { AvatarUrl = "b" }.AvatarUrlResolved);
        // Avatar takes precedence over AvatarUrl when both are set.
        Assert.Equal("a", new UserItemModel { Avatar = "a", AvatarUrl = "b" }.AvatarUrlResolved);
        // DisplayName prefers Username over Email and falls back to a fixed Arabic label when
        // neither is set.
        Assert.Equal("u", new UserModel { Username = "u", Email = "e" }.DisplayName);
        Assert.Equal("مستخدم", new UserModel().DisplayName);
        // IsAdmin is true for owner and false for seller.
        Assert.True(new UserModel { Roles = ["owner"] }.IsAdmin);
        Assert.False(new UserModel { Roles = ["seller"] }.IsAdmin);

        // paid_late counts as settled while partially_paid does not; an installment with no status
        // set reads as not yet due.
        Assert.Equal(("مدفوع متأخر", true), (new InstallmentRowModel { Status = "paid_late" }.StatusLabelAr, new InstallmentRowModel { Status = "paid_late" }.IsSettled));
        Assert.False(new InstallmentRowModel { Status = "partially_paid" }.IsSettled);
        Assert.Equal("لم يستحق بعد", new InstallmentRowModel().StatusLabelAr);
        // An adjustment is labelled manual, while a postal_import payment is not manual.
        Assert.Equal("يدوي", new PaymentRowModel { Source = "adjustment" }.SourceLabelAr);
        Assert.False(new PaymentRowModel { Source = "postal_import" }.IsManual);
        Assert.Equal(("نجح متأخر", "#FFA400"), (new PostalTransactionRowModel { Classification = "paid_late" }.ClassificationLabelAr,
            new PostalTransactionRowModel { Classification = "paid_late" }.ClassificationColor));
        // A classification with no label of its own falls back to a default colour.
        Assert.Equal("#6E7591", new PostalTransactionRowModel { Classification = "x" }.ClassificationColor);
        // AsBool accepts true but not yes, and AsInt gives 0 for text that is not a number.
        Assert.True(new SettingModel { Value = "true" }.AsBool);
        Assert.False(new SettingModel { Value = "yes" }.AsBool);
        Assert.Equal(0, new SettingModel { Value = "x" }.AsInt);
        Assert.True(new NotificationModel { ReadAt = "" }.IsRead);
    }

    [AvaloniaFact]
    public void DzDateRangeFilter_RaisesPickedDates_ClearEmptiesBoth()
    {
        var filter = new DzDateRangeFilter();
        (DateTimeOffset?, DateTimeOffset?)? raised = null;
        // OnFilter passes both dates; a To date that was never picked arrives as null.
        filter.OnFilter += (from, to) => raised = (from, to);
        var day = new DateTimeOffset(2026, 12, 1, 0, 0, 0, TimeSpan.Zero);
        filter.Find<DatePicker>("FromDate").SelectedDate = day;
        filter.Find<Button>("FilterBtn").Press();
        Assert.Equal((day, null), raised);

        // Clear empties both pickers and raises OnFilter with two nulls, so listeners see the
        // filter removed.
        filter.Find<Button>("ClearBtn").Press();
        Assert.Equal((null, null), raised);
        Assert.Null(filter.From);
        Assert.Null(filter.To);
    }

    [AvaloniaFact]
    public async Task AsyncImageLoader_LoadsAPngOverHttp_BlankOrBadGivesNull()
    {
        // The server's /download route serves files from its files folder; pixel.png must decode
        // as a 4 by 3 bitmap.
        var bitmap = await AsyncImageLoader.LoadAsync($"{Stub.Default.Url}/download/pixel.png");
        Assert.Equal(new PixelSize(4, 3), bitmap!.PixelSize);
        // A blank URL, a file that is not an image and a missing file (a 404 from the server) all
        // give null rather than an exception.
        Assert.Null(await AsyncImageLoader.LoadAsync(" "));
        Assert.Null(await AsyncImageLoader.LoadAsync($"{Stub.Default.Url}/download/setup.exe"));
        Assert.Null(await AsyncImageLoader.LoadAsync($"{Stub.Default.Url}/download/missing.png"));
    }
}
