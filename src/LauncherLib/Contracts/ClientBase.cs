namespace Sap.Plc.LauncherLib.Contracts
{
    public abstract class ClientBase : ContractBase
    {
        /// <summary>
        /// Runs in the AppDomain created by ComponentLoader. The connection argument is serialized
        /// into that domain, so the proxy password passes through ConnectionInfo's serialization
        /// hooks.
        /// </summary>
        public abstract int Start(ConnectionInfo connection, string[] launchArgs);
        /// <summary>
        /// Executes a batch of commands. Always validates the session before executing the batch
        /// </summary>
        /// <param name="commands">An array of full commands. Usually a file is loaded as string array collection.</param>
        /// <returns>True if session is valid, taskdoor is running and the execute statement has been called, otherwise false</returns>
        public abstract bool Execute(string[] commands);

        /// <summary>
        /// If the client is running, brings the client window into foreground
        /// </summary>
        public abstract void BringApplicationIntoForeground();
    }
}
