/*
 * Builds signed session records for a login system and holds one shared manager instance.
 * Subclasses implement LogIn and supply the key from GetBusinessLayerKey. CreateSessionInfo joins
 * the session fields into one string, signs it with HMAC-SHA256 under that key, and stores the
 * signature in the new SessionInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace TorleVio.Framework.Security
{
    public abstract class SecurityManagerBase : IDisposable
    {
        #region Singleton Approach To SecurityManager Instance
        /// <summary>
        /// This one static slot is shared by every derived type, and GetInstance reads it. It stays
        /// null until something assigns it.
        /// </summary>
        protected static SecurityManagerBase _securityManagerBase;
        #endregion Singleton Approach To SecurityManager Instance
        public abstract SessionInfo LogIn(string username, string password);
        protected abstract Guid GetBusinessLayerKey();
        #region Static Factory Methods
        /// <summary>
        /// Static method to return the loaded instance of SecurityManagerBase
        /// </summary>
        /// <returns></returns>
        public static SecurityManagerBase GetInstance()
        {
            return _securityManagerBase;
        }
        protected SessionInfo CreateSessionInfo(string session, string username, Guid userGuid, DateTime sessionStart,
            int defaultLockTime, string ip, IList<string> roles)
        {
            // The fields are joined in a fixed order with no separators. The GUID, date and int go
            // through their ToString, so the date text follows the current culture. Changing the
            // order, the formatting or the culture changes the hash.
            var sb = new StringBuilder();
            sb.Append(session);
            sb.Append(username);
            sb.Append(userGuid);
            sb.Append(sessionStart);
            sb.Append(defaultLockTime);
            sb.Append(ip);
            // Roles are appended in list order, so the same roles in a different order give a
            // different hash. A null roles list makes ToArray throw ArgumentNullException.
            Array.ForEach(roles.ToArray(), q => sb.Append(q));
            return new SessionInfo(session, username, userGuid, sessionStart, defaultLockTime, ip, roles, this.PerformHash(sb.ToString()));
        }
        #endregion Static Factory Methods

        #region Encryption Helpers

        private string PerformHash(string input)
        {
            // The key is the 16 bytes of the GUID. The result is the 32-byte hash in Base64, which
            // is 44 characters.
            using (var hmac = new HMACSHA256(this.GetBusinessLayerKey().ToByteArray()))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(input)));
            }
        }
        #endregion

        #region IDisposable Members
        public void Dispose()
        {

        }
        #endregion
    }
}
