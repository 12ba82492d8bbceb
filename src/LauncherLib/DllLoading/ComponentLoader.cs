using Sap.Plc.LauncherLib.Contracts;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Policy;

namespace Sap.Plc.LauncherLib.DllLoading
{
    /// <summary>
    /// Owns one dedicated AppDomain per component assembly. Disposing it disconnects every created
    /// object and then unloads that domain.
    /// </summary>
    public class ComponentLoader : IDisposable
    {
        private readonly AppDomain domain;
        private readonly object lockObject = new object();
        private readonly List<ContractBase> objects = new List<ContractBase>();
        private AssemblyLoader assemblyLoader;
        private readonly string fullPath;
        private bool isDisposed;
        public ComponentLoader(string assemblyPath, bool useShadowCopy = true)
        {
            fullPath = Path.GetFullPath(assemblyPath);
            var fullyQualifiedDirectoryName = Path.GetDirectoryName(fullPath);
            // ApplicationBase is the component's directory, so the new domain probes dependencies
            // next to it. Shadow copying lets the domain run from cached copies of the files.
            var setup = new AppDomainSetup
            {
                ShadowCopyFiles = useShadowCopy.ToString(),
                ApplicationBase = fullyQualifiedDirectoryName,
                LoaderOptimization = LoaderOptimization.MultiDomainHost,
                ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile
            };
            domain = AppDomain.CreateDomain("PLC Domain " + Guid.NewGuid(), new Evidence(), setup);
            // A new domain does not inherit data slots, so the log config path is copied in
            // explicitly.
            domain.SetData(GlobalConstants.LogConfigPathKey, AppDomain.CurrentDomain.GetData(GlobalConstants.LogConfigPathKey));
            //Needed for decrypting the encrypted connection information
            domain.SetData(GlobalConstants.LauncherPathKey, AppDomain.CurrentDomain.GetData(GlobalConstants.LauncherPathKey));
        }
        /// <summary>
        ///     Creates an instance of a class in the given .NET DLL that derives from MarshalByRefObject, is public and has a default constructor
        /// </summary>
        /// <typeparam name="TClass">The type to look for and create an instance of</typeparam>
        /// <exception cref="EntryPointNotFoundException">Thrown if the class has not been found in the assembly.</exception>
        /// <returns>An instance of the class. The type of the object is from another AppDomain</returns>
        public TClass CreateInstance<TClass>() where TClass : ContractBase
        {
            lock (lockObject)
            {
                // CreateAssemblyLoader stores the loader in the field, so it is created on the
                // first call only.
                var assemblyLoader = this.assemblyLoader ?? CreateAssemblyLoader();
                var newInstance = assemblyLoader.Create<TClass>();
                // Tracked so Dispose can disconnect each proxy before the domain is unloaded.
                objects.Add(newInstance);
                return newInstance;
            }
        }
        /// <summary>
        /// Dispose the remote AppDomain.
        /// </summary>
        public void Dispose()
        {
            lock (lockObject)
            {
                try
                {
                    if (isDisposed)
                    {
                        return;
                    }
                    // Proxies are disconnected before Unload so no remoting reference into the
                    // domain outlives it.
                    DisconnectObjects();
                    AppDomain.Unload(domain);
                    isDisposed = true;
                }
                catch (Exception)
                {
                    //ignore but try to make sure nobody tries to dispose it again later as it will throw another exception
                    isDisposed = true;
                }
            }
        }
        /// <summary>
        ///     Disconnects the proxies for all created objects.
        /// </summary>
        private void DisconnectObjects()
        {
            foreach (var createdObject in objects)
            {
                try
                {
                    // Failures are swallowed so one object cannot stop the others from being
                    // disconnected or the domain from unloading.
                    createdObject.Disconnect();
                }
                // ReSharper disable once EmptyGeneralCatchClause
                catch
                {
                }
            }
        }
        private AssemblyLoader CreateAssemblyLoader()
        {
            var assemblyLoaderType = typeof(AssemblyLoader);
            // The loader type comes from this library, so the new domain must be able to load it.
            // Its constructor receives the full component path.
            assemblyLoader = (AssemblyLoader)domain.CreateInstanceAndUnwrap(
                assemblyLoaderType.Assembly.FullName,
                assemblyLoaderType.FullName,
                false,
                BindingFlags.Default,
                null,
                new object[] { fullPath },
                CultureInfo.CurrentCulture,
                null);
            return assemblyLoader;
        }
    }
}
