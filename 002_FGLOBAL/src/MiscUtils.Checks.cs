using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace FGLOBAL
{
    /// <summary>
    /// Checks of the order form's entries (OrderBillingInfo) and the country tests WebUtils uses.
    /// </summary>
    public static partial class MiscUtils
    {
        /// <summary>
        /// "USA", "U.S.A.", "US" and names starting with "United States", in any letter case.
        /// </summary>
        public static bool IsUSA(string Country)
        {
            if (Country == null) return false;
            string c = Country.Trim().ToUpperInvariant();
            return c == "USA" || c == "U.S.A." || c == "US" || c.StartsWith("UNITED STATES");
        }

        public static bool IsCanada(string Country)
        {
            if (Country == null) return false;
            string c = Country.Trim().ToUpperInvariant();
            return c == "CANADA";
        }

        public static bool CheckEmail(string Email)
        {
            return Email != null && Regex.IsMatch(Email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        /// <summary>
        /// 12 to 19 digits (spaces and dashes between them allowed) that pass the Luhn check.
        /// </summary>
        public static bool CheckCreditCardNumber(string Number)
        {
            if (Number == null) return false;
            string digits = Number.Replace(" ", "").Replace("-", "");
            if (digits.Length < 12 || digits.Length > 19 || !digits.All(char.IsDigit)) return false;
            int sum = 0;
            for (int i = 0; i < digits.Length; i++)
            {
                int d = digits[digits.Length - 1 - i] - '0';
                if (i % 2 == 1)
                {
                    d *= 2;
                    if (d > 9) d -= 9;
                }
                sum += d;
            }
            return sum % 10 == 0;
        }

        /// <summary>
        /// 1 to 12, with or without a leading zero.
        /// </summary>
        public static bool CheckMonth(string Month)
        {
            int m;
            return Month != null && Regex.IsMatch(Month.Trim(), @"^\d{1,2}$") && int.TryParse(Month.Trim(), out m) && m >= 1 && m <= 12;
        }

        /// <summary>
        /// A four-digit year.
        /// </summary>
        public static bool CheckYear(string Year)
        {
            return Year != null && Regex.IsMatch(Year.Trim(), @"^\d{4}$");
        }

        /// <summary>
        /// A two-digit year (read as 20xx).
        /// </summary>
        public static bool CheckYear2(string Year)
        {
            return Year != null && Regex.IsMatch(Year.Trim(), @"^\d\d$");
        }

        /// <summary>
        /// A card is good through the last day of its expiry month. Two-digit years are 20xx.
        /// </summary>
        public static bool IsExpired(string Month, string Year)
        {
            int m = int.Parse(Month.Trim());
            int y = int.Parse(Year.Trim());
            if (y <= 99) y += 2000;
            DateTime now = DateTime.Now;
            return y < now.Year || (y == now.Year && m < now.Month);
        }

        /// <summary>
        /// Three or four digits.
        /// </summary>
        public static bool CheckCVV(string CVV)
        {
            return CVV != null && Regex.IsMatch(CVV.Trim(), @"^\d{3,4}$");
        }
    }
}
