/*
 * Tests ComponentLoader by using this test assembly itself as the component assembly, so
 * TestUpdater and TestClient are the classes it instantiates. Each test gets a loader from
 * ComponentLoaderFactory and obtains instances through CreateInstance. The tests check that the
 * instances live in a separate, shadow-copied domain reached through remoting proxies, and that
 * ConnectionInfo survives the crossing intact. They also show how disposing a single instance
 * differs from disposing the whole loader.
 */
using Sap.Plc.LauncherLib.Contracts;
using Sap.Plc.LauncherLib.DllLoading;
using System;
using System.Net;
using System.Runtime.Remoting;
using Xunit;

namespace Sap.Plc.LauncherLib.Tests
{
    public class ComponentLoaderTests
    {
        /// <summary>
        /// Shared fixture with one header and one cookie, so both lists can be checked after the
        /// cross-domain copy.
        /// </summary>
        private static readonly ConnectionInfo connection = new ConnectionInfo("alice", "EN", "SYS",
            new[] { new AuthenticationData("Authorization", "Bearer token") },
            new[] { new AuthenticationData("session", "42") },
            "proxy user", new NetworkCredential("", "proxy secret").SecurePassword);

        private static string BuildPath(Type type)
        {
            // CodeBase is a file URI; LocalPath turns it into a plain file system path for the
            // factory.
            return new Uri(type.Assembly.CodeBase).LocalPath;
        }

        private static ComponentLoader CreateLoader()
        {
            // Points the loader at the test assembly, which holds TestUpdater and TestClient.
            return new ComponentLoaderFactory().Create(BuildPath(typeof(TestUpdater)));
        }

        [Fact]
        public void CreateInstance_RunsComponentsInNewDomainWithCallersPaths()
        {
            // Set in the test's own domain first, so the assertions below show the loader copying
            // both values into the component domain.
            AppDomain.CurrentDomain.SetData(GlobalConstants.LauncherPathKey, "/opt/launcher");
            AppDomain.CurrentDomain.SetData(GlobalConstants.LogConfigPathKey, "/opt/launcher/log4Net.config");
            using (var loader = CreateLoader())
            {
                var updater = (TestUpdater)loader.CreateInstance<UpdaterBase>();
                var client = (TestClient)loader.CreateInstance<ClientBase>();

                // Domain is read through the proxy, so it reports the component's domain rather
                // than the test's.
                var domain = updater.Domain;
                Assert.True(RemotingServices.IsTransparentProxy(updater));
                Assert.StartsWith("PLC Domain", domain.FriendlyName);
                // An updater and a client created by the same loader share one domain.
                Assert.Equal(domain.FriendlyName, client.Domain.FriendlyName);
                Assert.Equal("True", domain.SetupInformation.ShadowCopyFiles);
                Assert.Equal("/opt/launcher", domain.GetData(GlobalConstants.LauncherPathKey));
                Assert.Equal("/opt/launcher/log4Net.config", domain.GetData(GlobalConstants.LogConfigPathKey));
            }
        }

        [Fact]
        public void CreateInstance_WithoutComponentClass_ThrowsEntryPointNotFound()
        {
            // The library's own assembly holds no updater implementation to instantiate.
            using (var loader = new ComponentLoaderFactory().Create(BuildPath(typeof(ComponentLoader))))
            {
                Assert.Throws<EntryPointNotFoundException>(() => loader.CreateInstance<UpdaterBase>());
            }
        }

        [Fact]
        public void ConnectAndUpdate_CarriesConnectionInfoAcrossDomains()
        {
            using (var loader = CreateLoader())
            {
                var updater = loader.CreateInstance<UpdaterBase>();

                var result = updater.ConnectAndUpdate(connection);
                // TestUpdater's string-array overload always returns a failed result.
                Assert.False(updater.ConnectAndUpdate(new[] { "-system", "SYS" }).Success);

                Assert.True(result.Success);
                var info = result.ConnectionInfo;
                // The result is a copy made when crossing domains, yet every field, including the
                // SecureString password, comes back equal.
                Assert.NotSame(connection, info);
                Assert.Equal(new[] { "alice", "EN", "SYS", "proxy user" },
                    new[] { info.UserName, info.Language, info.SystemAlias, info.ProxyUserName });
                Assert.Equal("Authorization=Bearer token", info.AuthenticationHeader[0].Key + "=" + info.AuthenticationHeader[0].Value);
                Assert.Equal("session=42", info.AuthenticationCookies[0].Key + "=" + info.AuthenticationCookies[0].Value);
                Assert.Equal("proxy secret", new NetworkCredential("", info.ProxyPassword).Password);
            }
        }

        [Fact]
        public void Successful_RefusesMissingPathOrConnection()
        {
            // An empty path is refused just like a null one; both raise ArgumentNullException
            // naming the parameter.
            Assert.Throws<ArgumentNullException>("path", () => UpdaterResult.Successful("", connection));
            Assert.Throws<ArgumentNullException>("connectionInfo", () => UpdaterResult.Successful("/opt/client", null));
        }

        [Fact]
        public void Client_ReceivesCallsInItsDomain()
        {
            using (var loader = CreateLoader())
            {
                var client = loader.CreateInstance<ClientBase>();

                // TestClient returns the number of launch arguments, here 2.
                Assert.Equal(2, client.Start(connection, new[] { "-a", "-b" }));
                Assert.True(client.Execute(new[] { "open", "run" }));
                client.BringApplicationIntoForeground();

                // Calls is read through the proxy and returns a copied array of what the remote
                // client recorded, in call order.
                Assert.Equal(new[] { "Start alice -a -b", "Execute open;run", "Foreground" }, ((TestClient)client).Calls);
            }
        }

        [Fact]
        public void Dispose_DisconnectsProxies()
        {
            var loader = CreateLoader();
            var updater = loader.CreateInstance<UpdaterBase>();
            var client = loader.CreateInstance<ClientBase>();
            // A null lifetime service means the proxy has no lease that could expire while the
            // loader is alive.
            Assert.Null(updater.GetLifetimeService());

            // Disposing one instance disconnects only its proxy; the client from the same loader
            // keeps working.
            updater.Dispose();
            Assert.Throws<RemotingException>(() => updater.ConnectAndUpdate(connection));
            client.BringApplicationIntoForeground();

            loader.Dispose();
            // Disposing the loader unloads the component domain, so any remaining proxy fails. The
            // second Dispose must complete without throwing.
            Assert.Throws<AppDomainUnloadedException>(() => client.BringApplicationIntoForeground());
            loader.Dispose();
        }
    }
}
