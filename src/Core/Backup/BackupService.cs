/*
 * Copies the local database file to timestamped .db files in a configurable folder, lists those
 * files, and copies a chosen one back over the database.
 */
using System.IO;
using AqsatPlus.Desktop.Config;
using Serilog;

namespace AqsatPlus.Desktop.Core.Backup;

/// <summary>
/// نسخ احتياطية محلية لقاعدة البيانات
/// </summary>
public static class BackupService
{
    public static string BackupFolder { get; set; } = AppConfig.DefaultBackupPath;

    /// <summary>
    /// إنشاء نسخة احتياطية محلية
    /// </summary>
    public static string? CreateBackup()
    {
        try
        {
            Directory.CreateDirectory(BackupFolder);
            // Names carry second precision, so two backups in the same second get the same name
            // and the later copy overwrites the earlier one.
            var fileName = $"AqsatPlus_Backup_{DateTime.Now:yyyy-MM-dd_HH-mm-ss}.db";
            var destPath = Path.Combine(BackupFolder, fileName);

            File.Copy(AppConfig.DatabasePath, destPath, overwrite: true);
            Log.Information("Local backup created: {Path}", destPath);
            return destPath;
        }
        catch (Exception ex)
        {
            // Only the message is logged; callers detect failure by the null return.
            Log.Error("Local backup failed: {Error}", ex.Message);
            return null;
        }
    }

    /// <summary>
    /// قائمة النسخ الاحتياطية المحلية
    /// </summary>
    public static string[] ListBackups()
    {
        if (!Directory.Exists(BackupFolder))
            return [];

        return Directory.GetFiles(BackupFolder, "*.db");
    }

    /// <summary>
    /// استعادة نسخة احتياطية
    /// </summary>
    public static void RestoreBackup(string backupPath)
    {
        // Unlike CreateBackup there is no catch here, so a missing or locked file throws to the
        // caller; on success the live database is replaced outright.
        File.Copy(backupPath, AppConfig.DatabasePath, overwrite: true);
        Log.Information("Backup restored from: {Path}", backupPath);
    }
}
