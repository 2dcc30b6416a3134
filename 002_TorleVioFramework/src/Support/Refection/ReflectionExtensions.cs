/*
 * Lets any Type create an instance of itself as an extension call, passing straight to
 * ReflectionHelper.CreateNewObject.
 */
using System;

namespace TorleVio.Framework.Support.Refection {
    public static class ReflectionExtensions {
        public static object CreateNewObject(this Type typeToCreate) {
            return ReflectionHelper.CreateNewObject(typeToCreate);
        }
    }
}
