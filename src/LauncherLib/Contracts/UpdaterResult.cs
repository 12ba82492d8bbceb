/*
 * Reports how an update ended. A failed result carries nothing, while a successful one carries a
 * path and connection info, and Success is derived from both being set.
 */
using System;

namespace Sap.Plc.LauncherLib.Contracts
{
    [Serializable]
    public class UpdaterResult
    {
        public static UpdaterResult Successful(string path, ConnectionInfo connectionInfo)
        {
            if (string.IsNullOrEmpty(path))
            {
                // Empty strings are rejected too, so a successful result never has an empty Path.
                throw new ArgumentNullException(nameof(path));
            }
            if (connectionInfo == null)
            {
                throw new ArgumentNullException(nameof(connectionInfo));
            }
            return new UpdaterResult()
            {
                Path = path,
                ConnectionInfo = connectionInfo
            };
        }
        public static UpdaterResult Failed()
        {
            return new UpdaterResult();
        }
        private UpdaterResult()
        {
        }
        public bool Success => Path != null && ConnectionInfo != null;
        public string Path { get; private set; }
        public ConnectionInfo ConnectionInfo { get; private set; }
    }
}
