using System;

namespace TorleVio.Framework.Security {
    // This Backend is for ISecurityManage, no UI components should have 
    // direct access to this interface.
    public interface ISecurityManagerCore {
        // returns a sessionToken.  The ISecurityManager should do all
        // necessary authentication to determine whether or not this user has
        // access to the system or not.  The returned token should be passed
        // to all future methods and used to determine the people involved
        // session.
        SessionInfo LogIn(String userName, String password);

        /// <summary>
        /// Every member takes the SessionInfo that LogIn returned.
        /// </summary>
        void EnforceSecurityRequirement(SessionInfo sessionInfo, object obj, String permissionName);
        SecurityRequirementAttribute[] GetSecurityAttributes(SessionInfo sessionInfo, object obj);

        string GetUserName(SessionInfo sessionInfo);

        // Does this applciation have an actively logged in user?  Even a guest counts as oka
        bool IsUserAuthenticated(SessionInfo sessionInfo);

        /// <summary>
        /// Each Require member has a Test counterpart with the same arguments, such as
        /// RequireIsInRole and TestIsInRole. RequireUserAuthenticated pairs with
        /// IsUserAuthenticated, and EnforceSecurityRequirement pairs with TestSecurityRequirement.
        /// </summary>
        void RequireActionRight(SessionInfo sessionInfo, string actionName);

        void RequireIsInRole(SessionInfo sessionInfo, string roleName);

        void RequireIsUser(SessionInfo sessionInfo, string userName);
        void RequireUserAuthenticated(SessionInfo sessionInfo);

        void RequireUserPermissions(SessionInfo sessionInfo, SecurityRequirementAttribute securityAttribute);
        bool TestActionRight(SessionInfo sessionInfo, string actionName);
        bool TestIsInRole(SessionInfo sessionInfo, String myRole);

        bool TestIsUser(SessionInfo sessionInfo, String Username);
        bool TestSecurityRequirement(SessionInfo sessionInfo, object obj, string permissionName);
        bool TestUserPermissions(SessionInfo sessionInfo, SecurityRequirementAttribute securityAttribute);
    }

}
