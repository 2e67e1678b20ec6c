using Avalonia.Controls;
using AqsatPlus.Desktop.Config;

namespace AqsatPlus.Desktop.Global.Controls;

/// <summary>
/// Modal confirmation with cancel and confirm; only confirm gives true.
/// </summary>
public static class DzDeleteDialog
{
    public static Task<bool> Show(Window owner, string title, string message) =>
        ShowConfirm(owner, title, message, "حذف");

    public static async Task<bool> ShowConfirm(Window owner, string title, string message, string confirmText)
    {
        var dialog = DzDialog.Create(title, AppColors.Error, message);
        var confirmed = false;
        var confirm = DzDialog.Button(confirmText, AppColors.Error, true);
        var cancel = DzDialog.Button("إلغاء", AppColors.TextSecondary, false);
        confirm.Click += (_, _) => { confirmed = true; dialog.Close(); };
        cancel.Click += (_, _) => dialog.Close();
        DzDialog.Buttons(dialog).Children.Add(confirm);
        DzDialog.Buttons(dialog).Children.Add(cancel);
        await dialog.ShowDialog(owner);
        return confirmed;
    }
}
