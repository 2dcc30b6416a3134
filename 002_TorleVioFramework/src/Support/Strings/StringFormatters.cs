/*
 * Holds a composite format: PhoneNumber turns 555, 123, 4567 into (555) 123-4567.
 */
namespace TorleVio.Framework.Support.Strings {
    public static class StringFormatters {
        public const string PhoneNumber = @"({0}) {1}-{2}";
    }
}
