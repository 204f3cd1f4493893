using System.Text;

namespace CYREDEX
{
    public static class StrUtils
    {
        /// <summary>
        /// First letter in upper case, the rest unchanged: "green" gives "Green".
        /// </summary>
        public static string Capitalize(string text)
        {
            if (string.IsNullOrEmpty(text)) return text;
            return char.ToUpper(text[0]) + text.Substring(1);
        }

        /// <summary>
        /// XORs every character with the key, so the same call with the same key reverses it.
        /// </summary>
        public static string EncryptDecrypt(string text, int key)
        {
            StringBuilder result = new StringBuilder(text.Length);
            foreach (char c in text)
                result.Append((char)(c ^ key));
            return result.ToString();
        }
    }
}
