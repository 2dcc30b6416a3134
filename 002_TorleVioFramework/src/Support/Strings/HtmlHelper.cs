using System;
using System.Text.RegularExpressions;

namespace TorleVio.Framework.Support.Strings {
    /// <summary>
    /// Summary description for HtmlHelper.
    /// </summary>
    public static class HtmlHelper {
        /// <summary>
        /// Removes and HTML to display plan text
        /// </summary>
        /// <param name="HTMLToStrip"></param>
        /// <returns></returns>
        public static string RemoveHtml(string HTMLToStrip) {
            //Check to see if there is any text before we bother continuing
            if(HTMLToStrip=="") {
                // Null is not caught by this check and reaches Regex.Replace, which throws
                // ArgumentNullException.
                return "";
            } else {
                //strip out HTML
                //return the string as requested
                return Regex.Replace(HTMLToStrip, "<(.|\\n)*?>", string.Empty);
            }
        }
        public static void ClearAllWhiteSpaces(ref string input) {
            // \s covers tabs and newlines as well, so "a b\r\nc" becomes "abc".
            input = Regex.Replace(input, @"\s+", "");
        } 
    }
}
