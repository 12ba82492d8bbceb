/*
 * Bundles the user, language, system alias, authentication headers, cookies and an optional proxy
 * login into one serializable value. The proxy password is kept in a SecureString that
 * serialization skips. The two callbacks carry it through a plain string field instead: the field
 * is filled just before serializing and turned back into a SecureString after deserializing.
 */
using System;
using System.Net;
using System.Runtime.Serialization;
using System.Security;

namespace Sap.Plc.LauncherLib.Contracts
{
    [Serializable]
    public class ConnectionInfo
    {
        /// <summary>
        /// The proxy password shall not be serialized.
        /// </summary>
        [NonSerialized]
        private SecureString proxyPassword;
        /// <summary>
        /// Normal string as description to pass the proxy password in plain text
        /// </summary>
        private string plainProxyPassword;
        /// <summary>
        /// Only this overload sets proxy data; with the other one, ProxyUserName and ProxyPassword
        /// stay null.
        /// </summary>
        public ConnectionInfo(string userName, string language, string systemAlias,
            AuthenticationData[] authHeader, AuthenticationData[] cookies, string proxyUserName, SecureString proxyPassword)
            : this(userName, language, systemAlias, authHeader, cookies)
        {
            this.proxyPassword = proxyPassword;
            ProxyUserName = proxyUserName;
        }
        public ConnectionInfo(string userName, string language, string systemAlias,
            AuthenticationData[] authHeader, AuthenticationData[] cookies)
        {
            UserName = userName;
            Language = language;
            SystemAlias = systemAlias;
            AuthenticationHeader = authHeader;
            AuthenticationCookies = cookies;
        }

        public string UserName { get; }

        public string Language { get; }

        public string SystemAlias { get; }

        public AuthenticationData[] AuthenticationHeader { get; }

        public AuthenticationData[] AuthenticationCookies { get; }

        public string ProxyUserName { get; }
        public SecureString ProxyPassword => proxyPassword;

        [OnSerializing]
        void OnSerializingMethod(StreamingContext context)
        {
            // NetworkCredential converts the SecureString into the plain text that is serialized
            // in its place.
            plainProxyPassword = (new NetworkCredential(null, proxyPassword)).Password;
        }

        [OnDeserialized]
        void OnDeserializedMethod(StreamingContext context)
        {
            proxyPassword = (new NetworkCredential(null, plainProxyPassword)).SecurePassword;
            // Clearing the plain copy leaves the SecureString as the only holder of the password
            // after deserializing.
            plainProxyPassword = null;
        }
    }
}
