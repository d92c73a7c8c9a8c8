/*
 * Inserts a space before each capital letter that is not the first character and does not already
 * follow a space, so "A B" stays as it is; a null string throws.
 */
using System.Text;

namespace TALNETRO
{
    public static class StringExtensions
    {
        // "GameLetsLeap" -> "Game Lets Leap".
        public static string SeperateByCapLetter(this string text)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                if (i > 0 && char.IsUpper(text[i]) && text[i - 1] != ' ')
                {
                    sb.Append(' ');
                }
                sb.Append(text[i]);
            }
            return sb.ToString();
        }
    }
}
