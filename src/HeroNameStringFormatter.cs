/*
 * Inserts a space before every uppercase character after the first, so "SonDaNhan" becomes "Son Da
 * Nhan"; null or empty input is returned unchanged.
 */
using System.Text;
public class HeroNameStringFormatter
{
    public static string FormatCapitalizedString(string input)
    {
        if (string.IsNullOrEmpty(input))
        {
            return input;
        }

        StringBuilder result = new StringBuilder();
        result.Append(input[0]);

        for (int i = 1; i < input.Length; i++)
        {
            if (char.IsUpper(input[i]))
            {
                result.Append(' ');
            }
            result.Append(input[i]);
        }

        return result.ToString();
    }
}
