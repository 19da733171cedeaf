using System.Text;

public static class TextFormater
{
    /// <summary>
    /// Puts the gap between groups of digits counted from the right: 1234567 with "," and 3 gives
    /// "1,234,567".
    /// </summary>
    public static string MakeStringWithGaps(long value, string gap, int groupSize)
    {
        string digits = value.ToString();
        int sign = value < 0 ? 1 : 0;
        StringBuilder result = new StringBuilder();
        for (int i = 0; i < digits.Length; i++)
        {
            int fromRight = digits.Length - i;
            if (i > sign && fromRight % groupSize == 0)
            {
                result.Append(gap);
            }
            result.Append(digits[i]);
        }
        return result.ToString();
    }
}
