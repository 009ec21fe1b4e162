/*
 * Reverses character order for UI Text. When the string has tags, only each run between a '>' and
 * the next '<' is reversed: "ab<b>cd</b>" becomes "ab<b>dc</b>". Otherwise the trimmed whole
 * string is reversed, so " abc " becomes "cba".
 */
using System;
using System.Text.RegularExpressions;

namespace HK_Alvevan
{
    class Reverse
    {
        public static string Process(string input)
        {
            if (string.IsNullOrEmpty(input)) return input;
            Regex tagRegex = new Regex(@"(>)([^<>]+)(<)");
            string output = tagRegex.Replace(input, m =>
            {
                char[] chars = m.Groups[2].Value.ToCharArray();
                Array.Reverse(chars);
                return m.Groups[1].Value + new string(chars) + m.Groups[3].Value;
            });
            // An unchanged output is read as "no tagged runs". So "<b>aa</b>", whose run reads the
            // same reversed, is also reversed whole, tags included.
            if (output == input)
            {
                char[] chars = input.Trim().ToCharArray();
                Array.Reverse(chars);
                output = new string(chars);
            }
            return output;
        }
    }
}
