/*
 * Parses ranges written as "from-to" and tests integers against them, with both bounds included.
 */
using System.IO;
using System.Linq;

namespace GameLibrary
{
    public static class IntRange {
        public static bool IsWithinRange(int value, string range) {
            int fromValue, toValue;
            GetRangeBounds(range, out fromValue, out toValue);
            return value >= fromValue && value <= toValue;
        }

        /// <summary>
        /// Missing parts are filled in before parsing: null or empty becomes 0 to int.MaxValue,
        /// "-5" becomes 0-5, "7" becomes 7-7 and "3-" becomes 3 to int.MaxValue. Because "-" is the
        /// separator, negative bounds cannot be written. Text with more than one "-" splits into
        /// over two parts and throws, as does a from value greater than to.
        /// </summary>
        public static void GetRangeBounds(string range, out int fromValue, out int toValue) {
            string restrictions;
            restrictions = string.IsNullOrEmpty(range) ? "-" : range;
            if (restrictions.StartsWith("-")) {
                restrictions = "0" + restrictions;
            }
            if (!restrictions.Contains('-')) {
                restrictions += '-' + restrictions;
            }
            if (restrictions.EndsWith("-")) {
                restrictions += int.MaxValue;
            }
            var restr = restrictions.Split('-').Select(int.Parse).ToList();
            if (restr.Count != 2) {
                throw new InvalidDataException("Availability format is incorrect: " + restrictions);
            }
            fromValue = restr[0];
            toValue = restr[1];
            if (fromValue > toValue) {
                throw new InvalidDataException("Negative Availability date range detected: " + restrictions);
            }
        }
    }
}
