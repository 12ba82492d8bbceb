/*
 * Component classes for the loader tests. ComponentLoaderTests loads this assembly, so these
 * classes run in the component domain. Both expose the domain they live in. TestClient records
 * each call as a string so a test can read back what arrived and in what order.
 */
using Sap.Plc.LauncherLib.Contracts;
using System;
using System.Collections.Generic;

namespace Sap.Plc.LauncherLib.Tests
{
    /// <summary>
    ///     The caller's updater in the tests: hands back the connection it was given.
    /// </summary>
    public class TestUpdater : UpdaterBase
    {
        public AppDomain Domain => AppDomain.CurrentDomain;

        public override UpdaterResult ConnectAndUpdate(string[] launchArgs)
        {
            return UpdaterResult.Failed();
        }

        public override UpdaterResult ConnectAndUpdate(ConnectionInfo connection)
        {
            return UpdaterResult.Successful(AppDomain.CurrentDomain.BaseDirectory, connection);
        }
    }

    /// <summary>
    ///     The caller's client in the tests: records each call it receives.
    /// </summary>
    public class TestClient : ClientBase
    {
        /// <summary>
        /// This list stays in the component domain; callers only ever get copies of it through
        /// Calls.
        /// </summary>
        private readonly List<string> calls = new List<string>();

        public AppDomain Domain => AppDomain.CurrentDomain;

        public string[] Calls => calls.ToArray();

        public override int Start(ConnectionInfo connection, string[] launchArgs)
        {
            calls.Add($"Start {connection.UserName} {string.Join(" ", launchArgs)}");
            // Returning the argument count lets a test confirm that the array crossed domains
            // intact.
            return launchArgs.Length;
        }

        public override bool Execute(string[] commands)
        {
            calls.Add("Execute " + string.Join(";", commands));
            return true;
        }

        public override void BringApplicationIntoForeground()
        {
            calls.Add("Foreground");
        }
    }
}
