namespace TorleVio.Framework.Support.Strings {
    /// <summary>
    /// Left and right parts of a string; a length past the end gives the whole string.
    /// </summary>
    public static class Substring {
        public static string Left(string value, int length) {
            return length >= value.Length ? value : value.Substring(0, length);
        }

        public static string Right(string value, int length) {
            return length >= value.Length ? value : value.Substring(value.Length - length);
        }
    }
}
