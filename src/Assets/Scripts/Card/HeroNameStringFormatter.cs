using System.Text;

public class HeroNameStringFormatter
{
    /// <summary>
    /// Puts a space before every uppercase letter after the first, so "FireMage" becomes "Fire
    /// Mage" and "AB" becomes "A B". Null and empty input come back unchanged.
    /// </summary>
    public static string FormatCapitalizedString(string input)
    {
        if (string.IsNullOrEmpty(input))
            return input;

        StringBuilder formattedName = new();
        formattedName.Append(input[0]); // Add the first character

        for (int i = 1; i < input.Length; i++)
        {
            // Check if current character is uppercase
            if (char.IsUpper(input[i]))
            {
                formattedName.Append(' '); // Add space before the uppercase character
            }
            formattedName.Append(input[i]); // Add the current character
        }

        return formattedName.ToString();
    }
}
