using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace AqsatPlus.Desktop.Core.Utils;

/// <summary>
/// تبديل Layout لوحة مفاتيح Windows برمجياً (عربي ↔ فرنسي).
///
/// Avalonia لا تدعم InputScope/InputMethod.PreferredImeState كما في WinUI،
/// فاستخدمنا Win32 API المباشر.
/// </summary>
[SupportedOSPlatform("windows")]
public static class KeyboardLayoutHelper
{
    // ── Win32 constants ──
    private const uint KLF_ACTIVATE = 0x00000001;
    /// <summary>
    /// SUBSTITUTE_OK lets Windows load a user-configured substitute in place of the requested KLID.
    /// </summary>
    private const uint KLF_SUBSTITUTE_OK = 0x00000004;

    // Language IDs (Primary Language byte from KLID hex)
    private const int LangArabic = 0x01;    // LANG_ARABIC
    private const int LangFrench = 0x0C;    // LANG_FRENCH

    // Fallback KLIDs (used when installed layout isn't found via GetKeyboardLayoutList)
    private const string ArabicFallbackKlid = "00020401";  // القياسي في Windows
    private const string FrenchFallbackKlid = "0000040c";  // AZERTY Standard

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern IntPtr LoadKeyboardLayout(string pwszKLID, uint Flags);

    [DllImport("user32.dll")]
    private static extern IntPtr ActivateKeyboardLayout(IntPtr hkl, uint Flags);

    [DllImport("user32.dll")]
    private static extern IntPtr GetKeyboardLayout(uint idThread);

    [DllImport("user32.dll")]
    private static extern int GetKeyboardLayoutList(int nBuff, [Out] IntPtr[]? lpList);

    // ── Find an already-installed layout whose language ID matches ──
    private static IntPtr FindInstalledLayout(int primaryLangId)
    {
        try
        {
            // A zero-sized call returns only the count. The second call fills an array of exactly
            // that size.
            var count = GetKeyboardLayoutList(0, null);
            if (count <= 0) return IntPtr.Zero;

            var layouts = new IntPtr[count];
            GetKeyboardLayoutList(count, layouts);

            foreach (var hkl in layouts)
            {
                // Low word holds the full input locale ID; bottom 10 bits are the primary language ID.
                var langId = (int)(hkl.ToInt64() & 0xFFFF) & 0x3FF;
                // The first match wins. Example: a low word of 0x0401 masked with 0x3FF gives
                // 0x01, the LangArabic value.
                if (langId == primaryLangId)
                    return hkl;
            }
        }
        catch { /* ignore — fallback handles it */ }
        return IntPtr.Zero;
    }

    /// <summary>يفعّل لوحة المفاتيح العربية بشكل برمجي.</summary>
    public static void ActivateArabic() => Activate(LangArabic, ArabicFallbackKlid);

    /// <summary>يفعّل لوحة المفاتيح الفرنسية بشكل برمجي.</summary>
    public static void ActivateFrench() => Activate(LangFrench, FrenchFallbackKlid);

    private static void Activate(int primaryLangId, string fallbackKlid)
    {
        try
        {
            var hkl = FindInstalledLayout(primaryLangId);
            // A fallback KLID is loaded only when no installed layout has the wanted language.
            if (hkl == IntPtr.Zero)
                hkl = LoadKeyboardLayout(fallbackKlid, KLF_ACTIVATE | KLF_SUBSTITUTE_OK);

            // A zero handle means the fallback load failed, so the current layout is left as it
            // is.
            if (hkl != IntPtr.Zero)
                ActivateKeyboardLayout(hkl, KLF_ACTIVATE);
        }
        catch { /* silent — لا نكسر التطبيق لو فشل */ }
    }

    /// <summary>
    /// Snapshot the current keyboard layout (HKL) for the calling thread.
    /// Pair with <see cref="Restore"/> when an in-app NumPad/keyboard edits an
    /// input field — the NumPad flips to French/Latin while the user types a
    /// number, and without restoring the previous layout the user has to manually
    /// click back to Arabic afterwards.
    /// </summary>
    public static IntPtr CaptureCurrent()
    {
        // Thread id 0 means the calling thread, so capture and Restore belong on the same thread.
        try { return GetKeyboardLayout(0); }
        catch { return IntPtr.Zero; }
    }

    /// <summary>
    /// Re-activate a previously-captured layout. No-op when <paramref name="previous"/>
    /// is <see cref="IntPtr.Zero"/> or when the layout has been unloaded since capture.
    /// </summary>
    public static void Restore(IntPtr previous)
    {
        // CaptureCurrent also returns zero on failure, so a failed capture makes Restore do
        // nothing.
        if (previous == IntPtr.Zero) return;
        try { ActivateKeyboardLayout(previous, KLF_ACTIVATE); }
        catch { /* silent */ }
    }
}
