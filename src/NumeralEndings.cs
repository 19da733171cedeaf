/// <summary>
/// A word's stem with its three Russian plural endings: one (1, 21, 31...), few (2-4, 22-24...)
/// and many (0, 5-20, 25-30...; 11-14 always).
/// </summary>
public class NumeralEndings
{
    private readonly string stem;
    private readonly string one;
    private readonly string few;
    private readonly string many;

    public NumeralEndings(string stem, string one, string few, string many)
    {
        this.stem = stem;
        this.one = one;
        this.few = few;
        this.many = many;
    }

    public string PutWord(long n)
    {
        // A negative count takes the same ending as its absolute value, so -21 reads like 21.
        n = n < 0 ? -n : n;
        long lastTwo = n % 100;
        long last = n % 10;
        // The teens are tested before the last digit: 112 has lastTwo 12 and gives many, although
        // its last digit 2 alone would give few.
        if (lastTwo >= 11 && lastTwo <= 14)
        {
            return stem + many;
        }
        if (last == 1)
        {
            return stem + one;
        }
        if (last >= 2 && last <= 4)
        {
            return stem + few;
        }
        // A last digit of 0 or 5-9 ends here, as in 25 or 100.
        return stem + many;
    }

    public string PutSpaceAndWord(long n)
    {
        return " " + PutWord(n);
    }
}
