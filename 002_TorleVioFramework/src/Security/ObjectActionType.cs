/*
 * Lists the four kinds of action performed on an object.
 */
namespace TorleVio.Framework.Security {
    public enum ObjectActionType {
        create,
        read,
        edit,
        delete
    }
}
