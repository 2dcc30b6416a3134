/*
 * Names the kinds of security check: action, role or entity.
 */
using System;

namespace TorleVio.Framework.Security {
    public enum SecurityType {
        Action,
        Role,
        Entity,
    }
}
