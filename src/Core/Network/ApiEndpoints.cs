/*
 * Builds every server URL the client calls by appending fixed paths, ids and query strings to
 * AppConfig.BaseUrl. Because Base is read on each access, every property and method follows the
 * current environment, and parameters are inserted into the string as given with no escaping.
 */
using AqsatPlus.Desktop.Config;

namespace AqsatPlus.Desktop.Core.Network;

/// <summary>
/// Centralized API endpoint URLs.
/// Base URL is determined by AppConfig.BaseUrl which uses AppEnvironment (Dev/Prod).
/// All paths are relative to BaseUrl.
/// </summary>
public static class ApiEndpoints
{
    private static string Base => AppConfig.BaseUrl;

    // --- Health & Version ---
    public static string Health => $"{Base}/health";
    /// <summary>
    /// For example, currentVersion 1.2.0 gives
    /// {Base}/app-version/check?platform=avalonia&amp;current_version=1.2.0.
    /// </summary>
    public static string CheckVersion(string currentVersion) =>
        $"{Base}/app-version/check?platform=avalonia&current_version={currentVersion}";

    // --- Auth ---
    public static string Login => $"{Base}/auth/login";
    public static string SelectAccount => $"{Base}/auth/select-account";
    public static string Logout => $"{Base}/auth/logout";
    /// <summary>
    /// AuthLogout and Logout produce the same URL.
    /// </summary>
    public static string AuthLogout => $"{Base}/auth/logout";
    public static string Refresh => $"{Base}/auth/refresh";
    public static string Me => $"{Base}/auth/me";
    public static string Profile => $"{Base}/auth/profile";
    public static string ChangePassword => $"{Base}/auth/profile/change-password";
    public static string OwnerLogin => $"{Base}/auth/owner-login";

    // --- Tenant ---
    public static string TenantUsers => $"{Base}/tenant/users";
    public static string TenantInfo => $"{Base}/tenant/info";
    public static string TenantSettings => $"{Base}/tenant/settings";
    public static string TenantStaff => $"{Base}/tenant/staff";
    public static string TenantStaffMember(int id) => $"{Base}/tenant/staff/{id}";
    public static string TenantStaffToggle(int id) => $"{Base}/tenant/staff/{id}/toggle";
    /// <summary>
    /// TenantStaffMember and TenantStaffDelete return identical strings for the same id, e.g. id 7
    /// gives {Base}/tenant/staff/7.
    /// </summary>
    public static string TenantStaffDelete(int id) => $"{Base}/tenant/staff/{id}";

    // --- Activation ---
    public static string Activate => $"{Base}/activate";
    public static string Register => $"{Base}/register";

    // --- Dashboard ---
    public static string Dashboard => $"{Base}/dashboard";

    // --- Notifications ---
    public static string Notifications => $"{Base}/notifications";
    public static string NotificationRead(string id) => $"{Base}/notifications/{id}/read";
    public static string NotificationsReadAll => $"{Base}/notifications/read-all";

    // --- Admin ---
    public static string AdminUsers => $"{Base}/admin/users";
    public static string AdminUser(int id) => $"{Base}/admin/users/{id}";
    public static string AdminUserRestore(int id) => $"{Base}/admin/users/{id}/restore";
    public static string AdminRoles => $"{Base}/admin/roles";
    public static string AdminRole(int id) => $"{Base}/admin/roles/{id}";
    public static string AdminRolePermissions(int id) => $"{Base}/admin/roles/{id}/permissions";
    public static string AdminPermissions => $"{Base}/admin/permissions";
    public static string AdminSettings => $"{Base}/admin/settings";
    /// <summary>
    /// The setting key is placed into the path as given, so a key containing a slash or a question
    /// mark changes the URL's structure.
    /// </summary>
    public static string AdminSetting(string k) => $"{Base}/admin/settings/{k}";
    public static string AdminVersions => $"{Base}/admin/versions";
    public static string AdminVersionApk(int id) => $"{Base}/admin/versions/{id}/apk";
    public static string AdminVersionExe(int id) => $"{Base}/admin/versions/{id}/exe";
    public static string AdminVersionStats => $"{Base}/admin/versions/stats";

    // --- Error Report ---
    public static string ErrorReport => $"{Base}/error-report";

    // --- Media ---
    public static string MediaUpload => $"{Base}/media/upload";
    public static string MediaDelete(int id) => $"{Base}/media/{id}";

    // --- Customers ---
    public static string Customers => $"{Base}/customers";
    public static string Customer(int id) => $"{Base}/customers/{id}";

    // --- Guarantors ---
    public static string Guarantors => $"{Base}/guarantors";
    public static string Guarantor(int id) => $"{Base}/guarantors/{id}";

    // --- Products ---
    public static string Products => $"{Base}/products";
    public static string Product(int id) => $"{Base}/products/{id}";

    // --- Contracts ---
    public static string Contracts => $"{Base}/contracts";
    public static string Contract(int id) => $"{Base}/contracts/{id}";
    /// <summary>
    /// Filters the Contracts collection by a query parameter rather than a nested path, e.g.
    /// customer 12 gives {Base}/contracts?customer_id=12.
    /// </summary>
    public static string ContractsByCustomer(int customerId) => $"{Base}/contracts?customer_id={customerId}";

    // --- Payments ---
    public static string ContractPayments(int id) => $"{Base}/contracts/{id}/payments";
    /// <summary>
    /// Batch ids are strings, unlike the integer ids elsewhere in this class.
    /// </summary>
    public static string PaymentBatch(string batchId) => $"{Base}/payments/{batchId}";

    // --- Postal Imports ---
    public static string PostalImports => $"{Base}/postal-imports";
    /// <summary>
    /// Without a contract id only the customer filter is sent; with one, e.g. customer 4 and
    /// contract 9, the URL ends in ?customer_id=4&amp;contract_id=9.
    /// </summary>
    public static string PostalTransactions(int customerId, int? contractId = null) =>
        contractId.HasValue
            ? $"{Base}/postal-transactions?customer_id={customerId}&contract_id={contractId}"
            : $"{Base}/postal-transactions?customer_id={customerId}";
    /// <summary>
    /// Month and year are written as plain integers with no range check, so a month of 13 is passed
    /// to the server unchanged.
    /// </summary>
    public static string PostalExportCount(int month, int year) =>
        $"{Base}/postal-exports/count?month={month}&year={year}";
    /// <summary>
    /// Takes the same query as the count endpoint, so both can be called with the same month and
    /// year.
    /// </summary>
    public static string PostalExportDownload(int month, int year) =>
        $"{Base}/postal-exports/download?month={month}&year={year}";

    // --- Reports ---
    public static string ReportsOverdue => $"{Base}/reports/overdue";
    public static string ReportsDashboard => $"{Base}/reports/dashboard";
}
