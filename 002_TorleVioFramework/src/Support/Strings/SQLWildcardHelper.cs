using System;

namespace TorleVio.Framework.Support.Strings {
    /// <summary>
    /// Automatically assigns SQL Like % wildcard
    /// </summary>
    public static class SQLWildcardHelper {
        /// <summary>
        /// flag values:
        /// if 1st character is a -, replace each - with "% "
        /// if 1st character is a %, make sure it stays the 1st character
        /// if 1st character is a *, replace with a %
        /// if 1st character is another value, concat a % to the beginning
        /// if last character is already a %, leave as is, otherwise concat it
        /// </summary>
        /// <param name="value"></param>
        public static void AssignWildcardsToWord(ref string value) {
            // Null passes this check, and Trim then throws NullReferenceException.
            if (value == string.Empty) 
                return;

            // A value of only whitespace becomes empty here and still goes on, ending as "%".
            value = value.Trim();
            string first = "";
            string last="";
            first = Substring.Left(value, 1);

            if (first == "-") {
                // Every '-', not just the first, becomes "% ", so "-a-b" gives "% a% b" and then
                // "% a% b%".
                value = value.Replace("-", "% ");
            } else {
                switch (first) {
                    case "%":
                        //no-op
                        break;
                    case "*":
                        // Replaces every '*', so "*ab*c" becomes "%ab%c%".
                        value = value.Replace("*", "%");
                        break;
                    default:
                        // Example: "abc" becomes "%abc" here and "%abc%" below.
                        value = String.Format("%{0}", value);
                        break;
                }
            }

            last = Substring.Right(value, 1);
            // Adds a trailing '%' only when absent, so "%ab%" stays as it is.
            if(last!="%")
                value=value+"%";
        }
    }
}
