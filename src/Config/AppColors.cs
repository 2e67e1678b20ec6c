/*
 * Holds the application's fixed colour palette as static Avalonia Color values, parsed once from
 * hex strings when the class is first used and grouped into brand, semantic, per-module,
 * background, text, border and shimmer sets.
 */
using Avalonia.Media;

namespace AqsatPlus.Desktop.Config;

/// <summary>
/// Application color palette
/// </summary>
public static class AppColors
{
    // Primary (Indigo)
    public static readonly Color Primary = Color.Parse("#5B4FE8");
    public static readonly Color PrimaryDark = Color.Parse("#3D2FC4");
    /// <summary>
    /// Each Color.Parse runs in the static initializer, so a malformed hex string anywhere in this
    /// class would throw on first access to any of its members.
    /// </summary>
    public static readonly Color PrimaryLight = Color.Parse("#D9D3FF");

    // Secondary (Amber)
    public static readonly Color Secondary = Color.Parse("#FFA400");
    public static readonly Color SecondaryDark = Color.Parse("#C97800");
    public static readonly Color SecondaryLight = Color.Parse("#FFF4E0");

    // Accent (Teal)
    public static readonly Color Accent = Color.Parse("#14B8A6");

    // Semantic
    public static readonly Color Error = Color.Parse("#F13C5E");
    /// <summary>
    /// Warning is parsed from the same hex as Secondary but is a separate field, so changing one
    /// leaves the other as it is.
    /// </summary>
    public static readonly Color Warning = Color.Parse("#FFA400");
    public static readonly Color Success = Color.Parse("#00C875");
    public static readonly Color Info = Color.Parse("#2F8FFF");

    // Module colors
    public static readonly Color CustomersAccent = Color.Parse("#2F8FFF");
    public static readonly Color ContractsAccent = Color.Parse("#8B5CF6");
    /// <summary>
    /// CustomersAccent repeats Info's value and ProductsAccent repeats Accent's value, so each must
    /// be edited on its own.
    /// </summary>
    public static readonly Color ProductsAccent = Color.Parse("#14B8A6");
    public static readonly Color GuarantorsAccent = Color.Parse("#F59E0B");
    public static readonly Color PostalAccent = Color.Parse("#EC4899");
    public static readonly Color ReportsAccent = Color.Parse("#FB5607");
    public static readonly Color SettingsAccent = Color.Parse("#64748B");

    // Backgrounds
    public static readonly Color BackgroundLight = Color.Parse("#F6F5FC");
    public static readonly Color BackgroundDark = Color.Parse("#121212");
    public static readonly Color SurfaceLight = Color.Parse("#FFFFFF");
    public static readonly Color SurfaceDark = Color.Parse("#1E1E1E");

    // Text
    public static readonly Color TextPrimary = Color.Parse("#1E2233");
    public static readonly Color TextSecondary = Color.Parse("#6E7591");
    public static readonly Color TextHint = Color.Parse("#B4B9CC");
    public static readonly Color TextOnPrimary = Colors.White;

    // Borders
    public static readonly Color Divider = Color.Parse("#E7E5F5");
    public static readonly Color Border = Color.Parse("#E7E5F5");

    // Shimmer
    public static readonly Color ShimmerBase = Color.Parse("#E7E5F5");
    /// <summary>
    /// ShimmerBase matches Divider and Border, and ShimmerHighlight matches BackgroundLight, so the
    /// shimmer moves between the border and background tones.
    /// </summary>
    public static readonly Color ShimmerHighlight = Color.Parse("#F6F5FC");
}
