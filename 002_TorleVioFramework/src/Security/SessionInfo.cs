/*
 * Holds the values of one signed session as properties that are set once in the constructor and
 * have only private setters, so an instance does not change after it is built.
 */
using System;
using System.Collections.Generic;

namespace TorleVio.Framework.Security
{
    /// <summary>
    /// A signed session, built by SecurityManagerBase.CreateSessionInfo; Hash is the HMAC of the
    /// other values.
    /// </summary>
    public class SessionInfo
    {
        public SessionInfo(string session, string username, Guid userGuid, DateTime sessionStart,
            int defaultLockTime, string ip, IList<string> roles, string hash)
        {
            Session = session;
            Username = username;
            UserGuid = userGuid;
            SessionStart = sessionStart;
            DefaultLockTime = defaultLockTime;
            Ip = ip;
            // The roles are copied into a new list and wrapped read-only. Later changes to the
            // caller's list do not show here, and callers cannot change Roles. A null roles
            // argument makes the List constructor throw.
            Roles = new List<string>(roles).AsReadOnly();
            Hash = hash;
        }

        public string Session { get; private set; }
        public string Username { get; private set; }
        public Guid UserGuid { get; private set; }
        public DateTime SessionStart { get; private set; }
        public int DefaultLockTime { get; private set; }
        public string Ip { get; private set; }
        public IList<string> Roles { get; private set; }
        public string Hash { get; private set; }
    }
}
