/*
 * Holds one immutable key and value pair, serializable so it can travel inside ConnectionInfo as a
 * header or cookie.
 */
using System;

namespace Sap.Plc.LauncherLib.Contracts
{
    [Serializable]
    public class AuthenticationData
    {
        public AuthenticationData(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; }

        public string Value { get; }
    }
}
