/*
 * Converts between nullable dates and a sentinel date, where DateTime.MinValue stands for "no
 * date". Also lists the months numbered 1 to 12, so they match DateTime.Month.
 */
using System;

namespace TorleVio.Framework.Support {
    /// <summary>
    /// Quick date helper
    /// </summary>
    public class DateHelper {
        #region Declarations
        public enum CalendarMonths {
            January = 1,
            February,
            March,
            April,
            May,
            June,
            July,
            August,
            September,
            October,
            November,
            December
        }

        /// <summary>
        /// This field is public and writable, so reassigning it changes the sentinel used by both
        /// conversions.
        /// </summary>
        public static DateTime NullDate = DateTime.MinValue;
        #endregion

        #region Public Static Methods
        public static DateTime? GetNullableDateTime(DateTime Value) {
            if (Value == NullDate)
                return null;
            else
                return Value;

        }
        public static DateTime GetFakeNullableDateTime(DateTime? Value) {
            if (!Value.HasValue)
                return NullDate;
            else
                return (DateTime)Value;
        }

        #endregion

    }
}
