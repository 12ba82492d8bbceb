/*
 * Command-line demo of the component loader. It stores the launcher path and log config path in
 * its own domain's data, builds a ConnectionInfo from the arguments, loads the given assembly, and
 * runs an updater and then a client created from it. The updater must succeed before any client is
 * created. The client is started with the ConnectionInfo the updater returned, not the one built
 * here. ExampleUpdater and ExampleClient only print what they receive, and Print tags each line
 * with the name of the domain the code runs in.
 */
using Sap.Plc.LauncherLib;
using Sap.Plc.LauncherLib.Contracts;
using Sap.Plc.LauncherLib.DllLoading;
using System;
using System.IO;
using System.Linq;
using System.Net;

namespace Sap.Plc.LauncherExample
{
    /// <summary>
    ///     Stands in for the launcher's real updater: reports what it received and hands the connection back.
    /// </summary>
    public class ExampleUpdater : UpdaterBase
    {
        /// <summary>
        /// Always fails; launching from raw arguments is not handled by this updater.
        /// </summary>
        public override UpdaterResult ConnectAndUpdate(string[] launchArgs)
        {
            return UpdaterResult.Failed();
        }

        public override UpdaterResult ConnectAndUpdate(ConnectionInfo connection)
        {
            // GetData reads the data of the domain this updater runs in, so the printed launcher
            // path is the value that domain was given, not a value passed in the call.
            Program.Print($"updater: {connection.UserName} asks for {connection.SystemAlias} in {connection.Language}, " +
                          $"launcher path {AppDomain.CurrentDomain.GetData(GlobalConstants.LauncherPathKey)}");
            // Hands back the connection unchanged, with this domain's base directory as the path.
            return UpdaterResult.Successful(AppDomain.CurrentDomain.BaseDirectory, connection);
        }
    }

    /// <summary>
    ///     Stands in for the launcher's real client: reports each call it receives.
    /// </summary>
    public class ExampleClient : ClientBase
    {
        public override int Start(ConnectionInfo connection, string[] launchArgs)
        {
            Program.Print($"client: started for {connection.UserName} on {connection.SystemAlias}");
            return 0;
        }

        public override bool Execute(string[] commands)
        {
            Program.Print("client: executes " + string.Join(", ", commands));
            return true;
        }

        public override void BringApplicationIntoForeground()
        {
            Program.Print("client: brought into foreground");
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            // Six fixed arguments are required, and anything after them goes to the client as
            // commands. Exit codes are 2 for bad usage, 1 for a failed update or a missing
            // component class, and 0 for success.
            if (args.Length < 6)
            {
                Console.WriteLine("Usage: LauncherExample <component assembly> <user> <language> <system alias> <proxy user> <proxy password> [command ...]");
                return 2;
            }
            var launcherPath = AppDomain.CurrentDomain.BaseDirectory;
            // These are set before the loader is created, because the component domain takes both
            // values from this domain's data when it is built.
            AppDomain.CurrentDomain.SetData(GlobalConstants.LauncherPathKey, launcherPath);
            AppDomain.CurrentDomain.SetData(GlobalConstants.LogConfigPathKey, Path.Combine(launcherPath, GlobalConstants.LogConfigFileName));
            // Arguments map in order to user, language, system alias, proxy user and proxy
            // password. The header is fixed and the cookie list is empty. NetworkCredential turns
            // the plain-text password into a SecureString.
            var connection = new ConnectionInfo(args[1], args[2], args[3],
                new[] { new AuthenticationData("Authorization", "Bearer example") }, new AuthenticationData[0],
                args[4], new NetworkCredential("", args[5]).SecurePassword);

            using (var loader = new ComponentLoaderFactory().Create(args[0]))
            {
                try
                {
                    var result = loader.CreateInstance<UpdaterBase>().ConnectAndUpdate(connection);
                    Print($"update: success {result.Success}, path {result.Path}");
                    if (!result.Success)
                    {
                        return 1;
                    }
                    var info = result.ConnectionInfo;
                    // Converts the returned SecureString back to plain text to check that the
                    // password survived the round trip through the updater.
                    Print($"update: user {info.UserName}, language {info.Language}, system alias {info.SystemAlias}, " +
                          $"proxy user {info.ProxyUserName}, proxy password came back equal: " +
                          (new NetworkCredential("", info.ProxyPassword).Password == args[5]));

                    var client = loader.CreateInstance<ClientBase>();
                    client.Start(info, new string[0]);
                    // Skip(6) leaves only the trailing commands. With seven arguments the client
                    // gets one command; with exactly six, Execute receives an empty array.
                    client.Execute(args.Skip(6).ToArray());
                    client.BringApplicationIntoForeground();
                    return 0;
                }
                catch (EntryPointNotFoundException e)
                {
                    // CreateInstance raises this when the assembly holds no class for the
                    // requested base type.
                    Console.WriteLine(e.Message);
                    return 1;
                }
            }
        }

        internal static void Print(string message)
        {
            // Because the prefix is the calling domain's friendly name, output shows whether a
            // message came from the launcher's domain or from the component domain.
            Console.WriteLine($"[{AppDomain.CurrentDomain.FriendlyName}] {message}");
        }
    }
}
