/*
 * Requires implementers to expose a string form through ToString.
 */
namespace TorleVio.Framework.Support.Strings {
    public interface IStringEnumeration {
        string ToString();
    }
}
