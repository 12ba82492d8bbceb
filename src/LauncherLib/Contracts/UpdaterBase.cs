using System.Linq;

namespace Sap.Plc.LauncherLib.Contracts
{
    /// <summary>
    /// Implemented by the loaded component and created through ComponentLoader in a separate
    /// AppDomain. Results come back as serialized UpdaterResult copies, so callers check Success
    /// before using Path.
    /// </summary>
    public abstract class UpdaterBase : ContractBase
    {
        /// <summary>
        /// Looks up for potential updates and downloads it if a newer version is available.
        /// If no update is needed, it does not download anything
        /// </summary>
        /// <param name="launchArgs">Full launch string from command line</param>
        /// <returns>An <see cref="UpdaterResult"/> containing connection and path information</returns>
        public abstract UpdaterResult ConnectAndUpdate(string[] launchArgs);
        /// <summary>
        /// Looks up for potential updates from the given connection string and downloads the given system in the requested language as latest version
        /// </summary>
        /// <param name="connection">Connection info describing the target update</param>
        /// <returns>An <see cref="UpdaterResult"/> containing connection and path information</returns>
        public abstract UpdaterResult ConnectAndUpdate(ConnectionInfo connection);
    }
}
