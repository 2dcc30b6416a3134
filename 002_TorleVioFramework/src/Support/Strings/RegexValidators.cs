/*
 * Holds an email regex pattern; it has no anchors and lists only lowercase letters.
 */
namespace TorleVio.Framework.Support.Strings {
    public static class RegexValidators {
        public const string Email = @"[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?";
    }
}
