/*
 * Converts between A1-style spreadsheet cell references and zero-based row and column indices, and
 * splits a range such as A1:C3 into its two corner references. Column letters form a base-26
 * numbering with no zero digit: A to Z, then AA.
 */
using System;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Text.RegularExpressions;

namespace TORRELIO.Common
{
    public class Spreadsheet
    {
        public static Tuple<string, string> SplitRange(string range)
        {
            Contract.Requires<ArgumentNullException>(range != null, "range");
            // Exactly one colon is required, so Split always yields two parts; A1:B2 gives (A1,
            // B2).
            Contract.Requires<ArgumentException>(range.Count(character => character == ':') == 1,
                "Not a valid range.");
            
            var indices = range.Split(':');
            return Tuple.Create(indices[0], indices[1]);
        }

        public static void IdentifierToIndices(string cellIdentifier, out int rowIndex, out int columnIndex)
        {
            Contract.Requires<ArgumentNullException>(cellIdentifier != null, "cellIdentifier");
            Contract.Requires<ArgumentException>(Regex.IsMatch(cellIdentifier, "^[a-zA-Z]+[0-9]+$"),
                "Invalid cell identifier");

            // Upper-casing makes the letters case-insensitive. For ab12 the row is 11; for the
            // column, A gives 1, then B gives 1*26 + 2 = 28, and subtracting 1 gives 27. A row of
            // 0, which the pattern allows, yields -1, and too many digits make int.Parse throw
            // OverflowException.
            var matches = Regex.Match(cellIdentifier.ToUpperInvariant(), "^([A-Z]+)([0-9]+)$");
            rowIndex = int.Parse(matches.Groups[2].Value);
            rowIndex = rowIndex - 1;
            columnIndex = 0;
            var columnIdentifier = matches.Groups[1].Value;
            for (var i = 0; i < columnIdentifier.Length; ++i)
            {
                var character = columnIdentifier[i];
                columnIndex = columnIndex * 26 + (character - 'A' + 1);
            }
            columnIndex = columnIndex - 1;            
        }

        public static string ColumnIndexToIdentifier(int columnIndex)
        {
            Contract.Requires<ArgumentException>(columnIndex >= 0, "columnIndex");

            columnIndex++;
            var result = "";
            while (columnIndex != 0)
            {
                // Example for columnIndex 27: it becomes 28, and number 1 prepends B. Then (28 -
                // 1)/26 = 1 gives number 0, which prepends A, and the loop ends with AB. Index 25
                // gives Z.
                var number = (columnIndex - 1) % 26;
                result = ((char)('A' + number)).ToString() + result;
                columnIndex = (columnIndex - number) / 26;
            }
            return result;
        }

        public static string IndicesToIdentifier(int rowIndex, int columnIndex)
        {
            Contract.Requires<ArgumentException>(rowIndex >= 0, "rowIndex");
            Contract.Requires<ArgumentException>(columnIndex >= 0, "columnIndex");

            // Column letters come before the one-based row, so (11, 27) gives AB12.
            return string.Format("{1}{0}", rowIndex + 1, ColumnIndexToIdentifier(columnIndex));
        }
    }
}
