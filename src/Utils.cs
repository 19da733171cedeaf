using System.Globalization;
using System.Text.RegularExpressions;

public static class Utils
{
    public enum SHORTEN_NUMBER_FORMAT
    {
        WITHOUT_FORMAT
    }

    private static readonly string[] suffixes = { "", "K", "M", "B", "T" };

    /// <summary>
    /// Shortens a number past four digits with a suffix per thousand, dropping the rest:
    /// "9999" stays, "12500" gives "12K", "3400000" gives "3M". Text that is not a number stays.
    /// </summary>
    public static string ShortenLargeNumber(string number, SHORTEN_NUMBER_FORMAT format)
    {
        long value;
        if (!long.TryParse(number, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) || value < 10000 && value > -10000)
        {
            return number;
        }
        int suffix = 0;
        while ((value >= 1000 || value <= -1000) && suffix < suffixes.Length - 1)
        {
            value /= 1000;
            suffix++;
        }
        return value + suffixes[suffix];
    }

    /// <summary>
    /// Takes the line breaks out: each becomes a space.
    /// </summary>
    public static string RegexSingleLine(string text)
    {
        return Regex.Replace(text, @"\r\n|\r|\n", " ");
    }

    /// <summary>
    /// Turns each run of whitespace into one space.
    /// </summary>
    public static string RegexReplaceMultipleWhitespaces(string text)
    {
        return Regex.Replace(text, @"\s+", " ");
    }
}
