namespace AqsatPlus.Desktop.Core.Utils;

/// <summary>
/// بحث ذكي multi-token (AND) يتحمل أي ترتيب للكلمات.
/// 
/// مثال: "كتف samsung" يطابق "Samsung Galaxy A56 كتف واقي"
/// لأن كل كلمة موجودة في النص.
/// </summary>
public static class SmartSearch
{
    /// <summary>
    /// يفحص إن كان النص يحتوي كل التوكنات (مثل Google).
    /// </summary>
    /// <param name="values">القيم المفحوصة (الاسم، الفئة، إلخ)</param>
    /// <param name="search">نص البحث</param>
    /// <returns>true إذا تطابق</returns>
    public static bool Matches(IEnumerable<string> values, string search)
    {
        if (string.IsNullOrWhiteSpace(search)) return true;

        var tokens = search.Trim()
            .Split(' ', StringSplitOptions.RemoveEmptyEntries)
            .Select(t => t.Trim().ToLowerInvariant())
            .Where(t => t.Length >= 2) // نتجاهل التوكنات القصيرة جداً
            .ToArray();

        if (tokens.Length == 0) return true;

        // Tokens contain no spaces, so joining with a space means a token never matches across two
        // fields. Null values count as empty.
        var combined = string.Join(" ", values.Select(v => v?.ToLowerInvariant() ?? ""));

        // This is a substring test, so "sam" matches "Samsung".
        return tokens.All(token => combined.Contains(token));
    }

    /// <summary>
    /// تنظيف نص البحث من المسافات الزائدة، أو null إن كان فارغاً.
    /// </summary>
    public static string? PrepareQuery(string? input)
    {
        return string.IsNullOrWhiteSpace(input) ? null : input.Trim();
    }
}
