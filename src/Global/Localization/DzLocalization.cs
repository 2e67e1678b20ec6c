/*
 * Holds Algerian locale constants and Arabic month and weekday names, and formats dates and phone
 * numbers. Phone helpers strip non-digits and sort numbers by their first two digits.
 * GetOperatorName and GetOperatorImagePath both use GetOperator's key, so a new key needs a
 * display name and an image file.
 */
using System;
using System.Text.RegularExpressions;

namespace AqsatPlus.Desktop.Global.Localization;

public static class DzLocalization
{
    public const string Timezone = "Africa/Algiers";
    public const string DefaultLanguage = "ar";
    /// <summary>
    /// 6 is the numeric value of DayOfWeek.Saturday.
    /// </summary>
    public const int FirstDayOfWeek = 6; // Saturday
    public const string PhoneMask = "####.##.##.##";

    public static readonly string[] MonthNames = { "جانفي","فيفري","مارس","افريل","ماي","جوان","جويلية","اوت","سبتمبر","اكتوبر","نوفمبر","ديسمبر" };
    public static readonly string[] DayNames = { "الأحد","الاثنين","الثلاثاء","الأربعاء","الخميس","الجمعة","السبت" };

    public static string FormatDate(DateTime date)
    {
        // DayOfWeek counts Sunday as 0, so the array starts at Sunday; Friday gives index 5.
        var dayName = DayNames[(int)date.DayOfWeek];
        return $"{dayName} {date:dd/MM/yyyy}";
    }

    public static string FormatDateShort(DateTime date)
    {
        // Month runs 1 to 12, so March reads index 2.
        var monthName = MonthNames[date.Month - 1];
        return $"{date.Day} {monthName} {date.Year}";
    }

    public static string GetOperator(string phone)
    {
        // For example, "0661 23 45 67" becomes "0661234567" and maps to mobilis. "+213 661..."
        // gives "213661...", which falls to global.
        var raw = Regex.Replace(phone, @"[^\d]", "");
        if (raw.StartsWith("06")) return "mobilis";
        if (raw.StartsWith("07")) return "djezzy";
        if (raw.StartsWith("05")) return "ooredoo";
        return "global";
    }

    public static string GetOperatorName(string phone)
    {
        return GetOperator(phone) switch
        {
            "mobilis" => "Mobilis",
            "djezzy" => "Djezzy",
            "ooredoo" => "Ooredoo",
            _ => "مشغّل آخر"
        };
    }

    public static string GetOperatorImagePath(string phone)
    {
        var op = GetOperator(phone);
        return $"Assets/Images/operators/{op}.png";
    }

    public static string FormatPhone(string raw)
    {
        var digits = Regex.Replace(raw, @"[^\d]", "");
        // Input without exactly ten digits comes back unchanged; "0661234567" becomes
        // "0661.23.45.67".
        if (digits.Length != 10) return raw;
        return $"{digits[..4]}.{digits[4..6]}.{digits[6..8]}.{digits[8..]}";
    }
}
