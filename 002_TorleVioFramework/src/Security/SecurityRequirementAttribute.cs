using System;

namespace TorleVio.Framework.Security {
    /// <summary>
    /// A right a class or member demands: an action or role by name, or an action on an entity.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = true)]
    public class SecurityRequirementAttribute : Attribute {
        public SecurityRequirementAttribute(SecurityType securityType, string name) {
            SecurityType = securityType;
            Name = name;
        }

        public SecurityType SecurityType { get; private set; }
        public string Name { get; private set; }
        public ObjectActionType ObjectAction { get; set; }
    }
}
