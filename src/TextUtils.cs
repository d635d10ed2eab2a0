/*
 * Formats chip amounts and shortens names for display. Amounts are either grouped with separators
 * or reduced to a whole number with a K, M or B suffix. FormatMoneyWithAbbreviateNumber chooses
 * between the two. Name helpers cut strings to a maximum length, with or without a trailing
 * ellipsis.
 */
using System.Linq;
using System.Collections.Generic;
using System.Globalization;

using UnityEngine;

public class TextUtils : MonoBehaviour
{
    /// <summary>
    /// Sorted by threshold, so reading from the last index down tests B before M before K.
    /// </summary>
    private static readonly SortedDictionary<long, string> abbreviations = new SortedDictionary<long, string>
        {
            { 1000, "K" },
            { 1000000, "M" },
            { 1000000000, "B" }
        };

    /// <summary>
    /// Floors rather than rounds. 2,500,000 passes the M threshold and gives FloorToInt(2.5) = 2,
    /// or "2M", and 1,999 gives "1K". The test uses the absolute value, so -1,500 gives
    /// FloorToInt(-1.5) = -2, or "-2K". Values under 1,000 in magnitude use plain ToString.
    /// </summary>
    public static string AbbreviateNumber(float number)
    {
        for (int i = abbreviations.Count - 1; i >= 0; i--)
        {
            KeyValuePair<long, string> pair = abbreviations.ElementAt(i);
            if (Mathf.Abs(number) >= pair.Key)
            {
                return Mathf.FloorToInt(number / pair.Key).ToString() + pair.Value;
            }
        }
        return number.ToString();
    }

    public static string FormatMoneyWithAbbreviateNumber(float money)
    {
        // Amounts from 0 to 999,999 keep full digits, so 999,999 prints "999,999". Negative
        // amounts and those of a million or more are abbreviated.
        if (money >= 0 && money < 1000000)
        {
            return FormatChips(money);
        }

        return AbbreviateNumber(money);
    }

    public static string FormatChips(double chips)
    {
        // "n0" applies the current culture's group separator and rounds to whole units.
        return string.Format("{0:n0}", chips);
    }

    public static string FormatMoney(long money)
    {
        return string.Format ("{0:n0}", money);
    }

    public static string FormatPrice(double value)
    {
        return string.Format("{0:n}", value);
    }

    public static string FormatMoneySpace(long money)
    {
        // InvariantCulture's NumberFormat is read-only, so it is cloned before the separator is
        // changed. 1234567 becomes "1 234 567".
        NumberFormatInfo nfi = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
        nfi.NumberGroupSeparator = " ";
        return money.ToString("#,0", nfi);
    }
    public static string FormatMoneySpace(float money)
    {
        NumberFormatInfo nfi = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
        nfi.NumberGroupSeparator = " ";
        return money.ToString("#,0", nfi);
    }

    /// <summary>
    /// Keeps maxLength - 3 characters and appends "...", so "Alexander" with 6 becomes "Ale...".
    /// Null, empty or a negative limit give an empty string.
    /// </summary>
    public static string FormatName(string name, int maxLength)
    {
        if (string.IsNullOrEmpty(name) || maxLength < 0)
        {
            return string.Empty;
        }

        if (maxLength >= name.Length) {
            return name;
        } else {
            return name.Substring (0, maxLength - 3) + "...";
		}
    }

    /// <summary>
    /// Hard cut with no ellipsis. "Alexander" with 6 becomes "Alexan", and a limit of 0 gives an
    /// empty string.
    /// </summary>
    public static string FormatLength(string name, int maxLength)
    {
        if (string.IsNullOrEmpty(name) || maxLength < 0)
        {
            return string.Empty;
        }

        if (maxLength >= name.Length)
        {
            return name;
        }
        else
        {
            return name.Substring(0, maxLength);
        }
    }
}
