/*
 * Orders items for a collection view by one named property. Compare reads the property from each
 * item by reflection and compares the two values. Nulls come first, two values that both read as
 * numbers compare numerically, and anything else uses a digit-aware text order. The sign is
 * flipped for descending.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;

namespace Tornenor.Base.BaseCtrl
{
    /// <summary>
    /// 按对象的某一属性排序：两边都是数值（或可读作数值的文本，如 "12.5%"、"1,200"）时按数值比较，
    /// 否则按自然顺序比较文本（文本中的数字段按数值大小，"A9" 在 "A10" 之前）
    /// </summary>
    public class NaturalComparer : IComparer
    {
        /// <summary>
        /// When empty, the items themselves are compared rather than a property of them.
        /// </summary>
        private readonly string _sortBy;
        private readonly ListSortDirection _direction;

        public NaturalComparer(string sortBy, ListSortDirection direction)
        {
            _sortBy = sortBy;
            _direction = direction;
        }

        public int Compare(object x, object y)
        {
            var result = CompareValues(GetValue(x), GetValue(y));
            return _direction == ListSortDirection.Ascending ? result : -result;
        }

        private object GetValue(object item)
        {
            if (item == null || string.IsNullOrEmpty(_sortBy))
            {
                return item;
            }
            var property = item.GetType().GetProperty(_sortBy);
            // An item without the property gives null, so it sorts with the nulls.
            return property == null ? null : property.GetValue(item, null);
        }

        private static int CompareValues(object a, object b)
        {
            // 空值排在最前
            if (a == null || b == null)
            {
                return a == null ? (b == null ? 0 : -1) : 1;
            }
            double numberA, numberB;
            // Both sides must read as numbers. "12" against "abc" falls back to the text
            // comparison.
            if (TryGetNumber(a, out numberA) && TryGetNumber(b, out numberB))
            {
                return numberA.CompareTo(numberB);
            }
            return CompareNatural(a.ToString(), b.ToString());
        }

        private static bool TryGetNumber(object value, out double number)
        {
            var text = value as string;
            if (text != null)
            {
                // A trailing % is dropped and NumberStyles.Any allows group separators in the
                // current culture, so "12.5%" gives 12.5 and "1,200" gives 1200 where comma groups
                // digits.
                return double.TryParse(text.Trim().TrimEnd('%'), NumberStyles.Any, CultureInfo.CurrentCulture, out number);
            }
            var convertible = value as IConvertible;
            // The TypeCode range SByte through Decimal covers the integral and floating types.
            // Boolean, Char and DateTime fall outside it and are compared by their text.
            if (convertible != null && convertible.GetTypeCode() >= TypeCode.SByte && convertible.GetTypeCode() <= TypeCode.Decimal)
            {
                number = convertible.ToDouble(CultureInfo.InvariantCulture);
                return true;
            }
            number = 0;
            return false;
        }

        private static int CompareNatural(string a, string b)
        {
            // Two cursors move through a and b separately, because digit runs of different lengths
            // advance them by different amounts.
            int i = 0, j = 0;
            while (i < a.Length && j < b.Length)
            {
                if (char.IsDigit(a[i]) && char.IsDigit(b[j]))
                {
                    int startA = i, startB = j;
                    while (i < a.Length && char.IsDigit(a[i]))
                    {
                        i++;
                    }
                    while (j < b.Length && char.IsDigit(b[j]))
                    {
                        j++;
                    }
                    // 去掉前导零后，位数多的数大；位数相同时逐位比较
                    var digitsA = a.Substring(startA, i - startA).TrimStart('0');
                    var digitsB = b.Substring(startB, j - startB).TrimStart('0');
                    // "A007" against "A10": the runs trim to "7" and "10", and the shorter one is
                    // smaller, so A007 comes first. "007" and "7" tie and the scan goes on.
                    if (digitsA.Length != digitsB.Length)
                    {
                        return digitsA.Length.CompareTo(digitsB.Length);
                    }
                    // With equal lengths, an ordinal comparison of the digit strings matches their
                    // numeric order.
                    var digitResult = string.CompareOrdinal(digitsA, digitsB);
                    if (digitResult != 0)
                    {
                        return digitResult;
                    }
                }
                else
                {
                    // Non-digit characters are compared one at a time using the current culture.
                    var charResult = string.Compare(a, i, b, j, 1, StringComparison.CurrentCulture);
                    if (charResult != 0)
                    {
                        return charResult;
                    }
                    i++;
                    j++;
                }
            }
            // When one string runs out, the one with fewer characters left sorts first. "A"
            // against "A1" leaves 0 and 1 characters, so "A" comes first.
            return (a.Length - i).CompareTo(b.Length - j);
        }
    }
}
